/*
 * Declares a log listener that can also be disposed and that adds a save method taking a
 * SaveFormat, XML or HTML, and returning a bool.
 */
using System;
using com.borland.sapient.core;

namespace Branetec.Modeling {

  namespace AuditsCLI {

    // View core ..........................................................................................

    interface ISavingLogListener : ILogListener, IDisposable {
      bool save( SaveFormat format);
    } // ISavingLogListener
    // ....................................................................................................
  } // AuditsCLI
} // Branetec.Modeling
