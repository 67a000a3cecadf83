/*
 * Static helpers that lead from analysis results into the IDE: selecting the source of a
 * declaration or audit message, opening diagrams and URLs, and locating an analyzer's explanation
 * document. Model offsets count characters, so before selection they are converted to UTF-8 byte
 * offsets using the containing file's text. Explanation files are looked up under the QA
 * application home, first in the current locale's folder and then in the default one.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Windows.Forms;

using Borland.SCI;

using Borland.Studio.ToolsAPI;

using Borland.Together.InternalAPI;
using Borland.Together.InternalAPI.IDEInterop;
using Borland.Together.InternalAPI.QA;

using Borland.Together.OpenAPI3;
using Borland.Together.OpenAPI3.ServiceProvider;

using com.borland.sapient.apt;
using com.borland.sapient.core;
using com.borland.sapient.core.plugin.audit;
using Branetec.Modeling.AuditsCLI.QA.Core.Registry;

namespace Branetec.Modeling.AuditsCLI.QA.AuditView
{
	class Opener
	{
        /// <summary>
        /// Turns a character offset into the number of UTF-8 bytes before it. For example, in "ä=1"
        /// offset 2 becomes 3 because "ä" takes two bytes. The file text is copied once on
        /// construction, and without a containing file offsets stay unchanged.
        /// </summary>
        private class ChartoUTF8PosConverter
        {
            char[] chars;
            System.Text.UTF8Encoding encoding = new System.Text.UTF8Encoding();

            public ChartoUTF8PosConverter(SciObject sciObject)
            {
                SciFile file = sciObject.ContainingFile;

                if (file != null)
                    chars = file.GetText().ToCharArray();
            }

            public void Convert(ref int pos)
            {
                // -1 passes through unchanged; an offset beyond the end of the text makes
                // GetByteCount throw ArgumentOutOfRangeException.
                if (pos == -1 || chars == null)
                    return;

                pos = this.encoding.GetByteCount(chars, 0, pos);
            }
        }

        private Opener()
		{
		}

        public static void OpenBrowser(string url)
        {
            IdeService.Instance.OpenURLInInternalBrowser(url);
        }

		public static void OpenExplanation(IAnalyzerDescriptor descriptor, string language)
		{
            // Nothing opens when neither the localized nor the default HTML file exists.
            string mayBeFile = getLocalFile(descriptor, language, "html");
            if (mayBeFile != null)
            {
                IdeService.Instance.OpenURLInInternalBrowser("file://" + mayBeFile);
			}
		}

        public static void OpenExplanation(IAuditMessage message, string language)
        {
            if (message.Analyzer != null)
                OpenExplanation(message.Analyzer, language);
        }

		/// <summary>
		/// Returns the whole RTF text, or an empty string when no file is found or reading fails.
		/// Read errors are swallowed, and the reader is closed whenever it was opened.
		/// </summary>
		public static string ReadExplanation(IAnalyzerDescriptor descriptor, string language)
		{
            string result = "";
            string mayBeFile = ExplanationRtfFile(descriptor, language);
            
            if (mayBeFile != null)
            {
                StreamReader reader = null;
                
                try 
                { 
                    reader = File.OpenText(mayBeFile);
                    result = reader.ReadToEnd();
                }
                catch (Exception) { }
                finally
                {
                    if (reader != null)
                        reader.Close();
                }
            }

            return result;
        }

		public static string ExplanationRtfFile(IAnalyzerDescriptor descriptor, string language)
		{
            return getLocalFile(descriptor, language, "rtf");
		}

        public static string ExplanationHtmlFile(IAnalyzerDescriptor descriptor, string language)
        {
            return getLocalFile(descriptor, language, "html");
        }

        public static string BlankHtmlFile ()
        {
            return FolderGate.GetInstance().GetQAApplicationHome () + "\\transform\\blank.html";
        }

        public static void OpenDiagram(string fileName)
        {
		    try {
                // Returns quietly when no document manager is registered; any failure in this
                // block is traced rather than thrown.
                object qaService = ServiceProvider.Instance.GetService(typeof(IQADocumentManager));
                IQADocumentManager qaDocMan = qaService as IQADocumentManager;
                if (qaDocMan == null) return;

                // The document is requested from the manager before the IDE opens the diagram, and
                // the returned value is not kept.
                qaDocMan.getDocument(fileName);
			    IdeService.Instance.OpenDiagram(fileName);
            }
            catch (Exception ex)
            {
                if (Tracer.Debug && Tracer.MIN_LEVEL >= Tracer.ERROR)
                    Tracer.Trace(Tracer.ERROR, ex);
            }
		}

        /// <summary>
        /// Returns the parts of a class declared in more than one part. A single-part class, a
        /// class listing fewer than two parts, or a declaration that is not a class gives null.
        /// </summary>
        public static SciClassPart[] getOpenAction(AptDeclaration ad)
        {
            if (ad == null)
                return null;
            SciObject scio = ad.getUnderlyingObject() as SciObject;

            if (scio == null)
                return null;

            if (scio is SciClass)
            {
                SciClass clazz = (SciClass)scio;

                ArrayList parts = new ArrayList();

                if (!clazz.IsSingleParted)
                {
                    IEnumerable iter = clazz.Parts;
                    
                    foreach (SciClassPart part in iter)
                        parts.Add(part);
                }

                if (parts.Count > 1)
                    return (SciClassPart[])parts.ToArray(typeof(SciClassPart));
            }
            return null;
        }

		public static void Open(AptDeclaration ad)
		{
            if (ad == null)
                return;

            SciObject scio = ad.getUnderlyingObject() as SciObject;
            if (scio == null) 
                return;

            // Selects an empty range at the declaration's start, so the caret lands there without
            // highlighting anything.
            int absPos = scio.Positions.StartOffset;

            ChartoUTF8PosConverter conv = new ChartoUTF8PosConverter(scio);
            conv.Convert( ref absPos );

            IdeService.Instance.SelectElementInCenter( scio, absPos, absPos );
		}

        public static void Open(SciClassPart part)
        {
            IdeService.Instance.OpenSourceFile(part);
        }

		public static void Open(IAuditMessage message)
		{
			AptDeclaration root = null;
			// The scope supplies the element whose file text drives the offset conversion; a
			// message with no position or no scope opens nothing.
			if (message.Position != null)
				root = message.Position.Scope;
			if (root == null)
				return;

			SciObject scio = root.getUnderlyingObject() as SciObject;
			if (scio == null) 
				return;
		
			int positionStart = message.Position.StartOffset;
            int positionEnd = message.Position.EndOffset;

            ChartoUTF8PosConverter conv = new ChartoUTF8PosConverter( scio );
            conv.Convert( ref positionStart );
            conv.Convert( ref positionEnd );

            IdeService.Instance.SelectElementInCenter( scio, positionStart, positionEnd );
		}

        public static string Locale
        {
            get { return LocaleUtil.MyLanguage; }
        }

        /// <summary>
        /// Builds &lt;home&gt;\&lt;inspector&gt;\nl\&lt;locale&gt;\docs\&lt;language&gt;\ when a
        /// locale is given, and &lt;home&gt;\&lt;inspector&gt;\docs\&lt;language&gt;\ otherwise.
        /// The trailing backslash lets callers append the id and extension, and a null inspector
        /// path concatenates as empty.
        /// </summary>
        private static string getRoot(IAnalyzerDescriptor descriptor, string language, string locale)
        {
            string inspectorPath = getInspectorPath(descriptor);
            string root = FolderGate.GetInstance().GetQAApplicationHome()  + "\\" + inspectorPath;

            if ((locale != null) && (locale.Length > 0))
                return root + "\\nl\\" + locale + "\\docs\\" + language + "\\";
            else
                return root + "\\docs\\" + language + "\\";
        }

        /// <summary>
        /// With locale "de", language "cpp" and inspector "audit", the first probe is
        /// &lt;home&gt;\audit\nl\de\docs\cpp\&lt;id&gt;.html and the second is
        /// &lt;home&gt;\audit\docs\cpp\&lt;id&gt;.html. The first path that exists is returned,
        /// otherwise null.
        /// </summary>
        private static string getLocalFile(IAnalyzerDescriptor descriptor, string language, string ext)
        {
            string root = getRoot(descriptor, language, Locale);
            string id = descriptor.Id;

            if (File.Exists(root + id + "." + ext))
                return root + id + "." + ext;

            root = getRoot(descriptor, language, null);

            if (File.Exists(root + id + "." + ext))
                return root + id + "." + ext;

            return null;
        }

        /// <summary>
        /// Runs the same two probes as getLocalFile but reports which folder matched: the current
        /// locale, an empty string for the default folder, or null for neither. When Locale is
        /// empty, both probes check the default folder.
        /// </summary>
        public static string getLocale(IAnalyzerDescriptor descriptor, string language, string ext)
        {
            string root = getRoot(descriptor, language, Locale);
            string id = descriptor.Id;

            if (File.Exists(root + id + "." + ext))
                return Locale;

            root = getRoot(descriptor, language, null);

            if (File.Exists(root + id + "." + ext))
                return "";
            
            return null;
        }
        
        /// <summary>
        /// Compares only the end of the inspector location, after trimming a trailing slash, and
        /// returns the matching format constant; a location ending in none of the three gives null.
        /// </summary>
        public static string getInspectorPath(IAnalyzerDescriptor descriptor)
        {
            string location = descriptor.Inspector.Location.AbsoluteUri;

            location = FolderGate.trimLastSlash(location);
            
            if (location.EndsWith(AuditsRegistryFormat.AUDIT))
                return AuditsRegistryFormat.AUDIT;
            else if (location.EndsWith(AuditsRegistryFormat.DETECT))
                return AuditsRegistryFormat.DETECT;
            else if (location.EndsWith(AuditsRegistryFormat.METRIC))
                return AuditsRegistryFormat.METRIC;

            return null;
        }

    }

}
