unit Drawing;

interface

uses Geometry;

type
  TCanvas = class
  public
    procedure Draw(AShape: TShape);
  end;

{$IFDEF DEBUG}
  TDebugCanvas = class(TCanvas)
  public
    procedure Trace(const AText: string);
  end;
{$ENDIF}

{$I Tools.inc}

implementation

procedure TCanvas.Draw(AShape: TShape);
begin
end;

{$IFDEF DEBUG}
procedure TDebugCanvas.Trace(const AText: string);
begin
end;
{$ENDIF}

end.
