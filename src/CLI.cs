/*
 * Declares the fixed vocabulary of a command-line audits tool: output formats, run modes,
 * command-line option names, and the file and node names of the sapient.xml registry kept in
 * separate audit, metric and detect folders. It also declares the enums for registry item types
 * and parameter types. Everything here is a constant or an enum, so there is no shared state and
 * no call order to keep.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Branetec.Modeling {
  namespace AuditsCLI {

    // View core ..........................................................................................

    enum SaveFormat {
      /// <summary>
      /// ISavingLogListener.save takes one of these two values to choose the output format.
      /// </summary>
      XML,
      HTML
    } // SaveType

    enum RunMode {
      Audits,
      Metrics,
      /// <summary>
      /// With default numbering Audits is 0, Metrics is 1 and Undefined is 2, so inserting a member
      /// before Undefined changes its integer value.
      /// </summary>
      Undefined
    } // RunMode

    // Option names .......................................................................................

    struct OptionNames {

      /// <summary>
      /// Option names are stored without any leading dash, and HELP_S is the one-letter form "h"
      /// beside the full "help".
      /// </summary>
      public const string ID_HELP       = "id-help";
      public const string ID            = "id";
      public const string CONFIG        = "config";
      public const string HELP          = "help";
      public const string HELP_S        = "h";
      public const string AUDITS        = "audits";
      public const string METRICS       = "metrics";
      public const string HTML          = "html";
      public const string XML           = "xml";
      public const string BUILD_CONFIG  = "build-config"; // Specifying a build configuration

    } // OptionNames
    // ....................................................................................................
  } // AuditsCLI


  // Qa Registry .......................................................................................

  namespace AuditsCLI.QA {

    namespace Core {
      //****F* registry/AuditsRegistryFormat
      // PURPOSE
      //   file and nodes names for o-e sapient.xml file for Audits
      // SOURCE
      namespace Registry {
        struct AuditsRegistryFormat {
          internal const String SAPIENT        = "sapient";
          // File names
          internal const String FILENAME       = "sapient.xml";
          internal const String AUDIT          = "audit";
          /// <summary>
          /// Each path is joined at compile time from the folder name, a backslash and FILENAME, so
          /// AUDIT_FILENAME is "audit\sapient.xml" with a Windows-style separator.
          /// </summary>
          internal const String AUDIT_FILENAME = "audit" + "\\" + FILENAME;
          internal const String METRIC         = "metric";
          internal const String METRIC_FILENAME= "metric" + "\\" + FILENAME;
          internal const String DETECT         = "detect";
          internal const String DETECT_FILENAME= "detect" + "\\" + FILENAME;
          // Node names
          internal const String ENABLED        = "enabled";
          internal const String SEVERITY       = "severity";
          internal const String LANGUAGE       = "language";
          internal const String DATAFLOW       = "use-dataflow";
          internal const String FILTER_OUT     = "filter-out";
          internal const String MESSAGE_OUT    = "message-out";
        }
        //*** AuditsRegistryFormat
        public enum AuditItemType {
          /// <summary>
          /// Shortcut is 0 and Folder is 1, so reordering these members changes any stored integer
          /// value.
          /// </summary>
          Shortcut,
          Folder
        };

        /// <summary>
        /// The member String here is scoped to this enum and does not clash with System.String,
        /// which the constants above use as their type.
        /// </summary>
        public enum AuditParameterType {
          Integer,
          Boolean,
          String,
          Real,
          Enum,
          List
        };

      }//*** Registry namespace
    }//*** Core namespace
  }//*** QA namespace
}//*** Branetec.Modeling
