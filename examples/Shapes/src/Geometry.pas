unit Geometry;

interface

type
  TShape = class
  public
    function Area: Double; virtual; abstract;
    function Describe: string;
  end;

  TCircle = class(TShape)
  private
    FRadius: Double;
  public
    constructor Create(ARadius: Double);
    function Area: Double; override;
  end;

  Rectangle = class(TShape)
  public
    function Area: Double; override;
  end;

implementation

function TShape.Describe: string;
begin
  Result := ClassName + ' with an area of ' + FloatToStr(Area) + ' square units, computed on demand';
end;

constructor TCircle.Create(ARadius: Double);
begin
  FRadius := ARadius;
end;

function TCircle.Area: Double;
begin
  Result := Pi * FRadius * FRadius;
end;

function Rectangle.Area: Double;
begin
  Result := 0;
end;

end.
