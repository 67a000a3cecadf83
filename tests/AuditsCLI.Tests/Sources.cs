/*
 * Holds the source texts that most report and model tests run on, and builds them into a project.
 * Line numbers and character offsets in those tests are counted from these exact strings, so
 * editing any line shifts the expected values.
 */
namespace AuditsCLI.Tests
{
    /// <summary>
    /// A project of two units: A with two classes, one class only under DEBUG and one only
    /// without it; sub/B with a long line and an include file that declares a class.
    /// </summary>
    internal static class Sources
    {
        /// <summary>
        /// TFirst has 2 methods and Second has 1. Only one of TDebugOnly and TReleaseOnly exists in
        /// a build, and TReleaseOnly's Log also vanishes under QUIET.
        /// </summary>
        public const string A =
            "unit A;\n" +
            "\n" +
            "interface\n" +
            "\n" +
            "type\n" +
            "  TFirst = class\n" +
            "  public\n" +
            "    procedure One;\n" +
            "    function Two: Integer;\n" +
            "  end;\n" +
            "\n" +
            "  Second = class(TFirst)\n" +
            "    procedure Three;\n" +
            "  end;\n" +
            "\n" +
            "{$IFDEF DEBUG}\n" +
            "  TDebugOnly = class\n" +
            "    procedure Trace;\n" +
            "  end;\n" +
            "{$ELSE}\n" +
            "  TReleaseOnly = class\n" +
            "  {$IFNDEF QUIET}\n" +
            "    procedure Log;\n" +
            "  {$ENDIF}\n" +
            "  end;\n" +
            "{$ENDIF}\n" +
            "\n" +
            "implementation\n" +
            "\n" +
            "end.\n";

        /// <summary>
        /// This line must stay over 80 characters and under 120, the two LL limits the tests use.
        /// </summary>
        public const string LongLine =
            "  Greeting = 'A line of source that runs on well past the eighty columns that the LL audit allows';";

        public const string B =
            "unit B;\n" +
            "\n" +
            "interface\n" +
            "\n" +
            "{$I Extra.inc}\n" +
            "\n" +
            "const\n" +
            LongLine + "\n" +
            "\n" +
            "implementation\n" +
            "\n" +
            "end.\n";

        /// <summary>
        /// The file starts with "type", so TIncluded lands in B's interface at the {$I} point.
        /// </summary>
        public const string Extra =
            "type\n" +
            "  TIncluded = class\n" +
            "    procedure Go;\n" +
            "  end;\n";

        public static DelphiProject TwoUnits(string properties = "")
        {
            // Extra.inc sits next to B.pas in sub/, and as a non-.pas file it is written but not
            // referenced in P.dproj.
            return new DelphiProject(properties, "A.pas", A, "sub/B.pas", B, "sub/Extra.inc", Extra);
        }
    }
}
