/*
 * Sets up the shared run model for audits: it names the run "audit" in progress and trace output
 * and asks the conversion to translate standard functions.
 */
using System;
using System.Collections.Generic;
using com.borland.sapient.core;
using Branetec.Modeling.AuditsCLI.QA.Core.Registry;
using System.IO;

namespace Branetec.Modeling.AuditsCLI.QA.AuditView
{
	class AuditRunModel : CommonRunModel
	{
		/// <summary>
		/// The base constructor already converts the model, so both overrides below are read during
		/// construction.
		/// </summary>
		internal AuditRunModel(IStaticAnalyzer analizer, ILogListener items,
            AuditItem root, List<object> listSelection, string selection, string language, string platform,
            TextWriter progressOutput)
            : base(analizer, items, root, listSelection, selection, language, platform, progressOutput)
		{
		}

        internal protected override string Type
        {
            get { return "audit"; }
        }

        /// <summary>Whether the analysis translates a standard function.</summary>
        internal protected override bool TranslateStdFunction
        {
            get { return true; }
        }
	}
}
