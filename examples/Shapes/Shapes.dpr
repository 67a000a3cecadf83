program Shapes;

uses
  Geometry in 'src\Geometry.pas',
  Drawing in 'src\Drawing.pas';

begin
  WriteLn(TCircle.Create(2.0).Area:0:2);
end.
