/*
 * Constant names for an "audit" node and the fields of one listed audit result, so code that
 * writes or reads an audit list uses one spelling for each field.
 */
using System;

namespace Branetec.Modeling {

    namespace AuditsCLI {

        internal struct AuditListItemFormat {
            internal const String NODE_NAME = "audit";
            internal const String ID = "id";

            internal const String AUDIT_ID = "audit-id";
            internal const String INSPECTOR = "inspector";
            internal const String MESSAGE = "message";
            internal const String SEVERITY = "severity";
            internal const String RESOURCE = "resource";
            internal const String URL = "url";
            internal const String LINE = "line";
            internal const String LOCAL = "locale";
            /// <summary>
            /// START_OFFSET and END_OFFSET map to the short keys "start" and "end", and LOCAL maps
            /// to "locale", so these constant names differ from the stored keys.
            /// </summary>
            internal const String START_OFFSET = "start";
            internal const String END_OFFSET = "end";
        }

    }
}
