/*
 * Static helpers that connect model entities, selections and SCI projects. They resolve a model
 * project entity to its SciProject, pick the project or element out of a selection, and report a
 * platform string for native Delphi projects.
 */
using System;
using System.Collections;

using Borland.Together.OpenAPI3.Config;
using Borland.Together.OpenAPI3.Model;
using Borland.Together.OpenAPI3.Model.Elements;
using Borland.Together.OpenAPI3.Model.Utils;

using Borland.Together.OpenAPI3.IDECore.Project;
using Borland.Together.OpenAPI3.IDECore;
using Borland.SCI;

namespace Branetec.Modeling.AuditsCLI.QA
{
    internal sealed class QAUtils
    {
        private QAUtils() { }

        /// <summary>
        /// Returns "DelphiWin32" only for a project whose language helper is a SciDelphiHelper and
        /// for which IsDelphiDotNet is false. Any other project, or null, gives null.
        /// </summary>
        public static String getPlatform(SciProject sciProj)
        {
            if (sciProj != null)
            {
                SciDelphiHelper delphiHelper = sciProj.GetLanguageHelper() as SciDelphiHelper;
                if ((delphiHelper != null)
                    && (!delphiHelper.IsDelphiDotNet(sciProj)))
                {
                    return "DelphiWin32";
                }
            }
            return null;
        }

        /// <summary>
        /// Applies the same test as the SciProject overload after mapping the model entity to its
        /// SciProject. A missing SciHelper or an unmatched entity gives null.
        /// </summary>
        public static String getPlatform(Borland.Together.OpenAPI3.Model.Elements.Entity project)
        {
            if (project != null)
            {
                Borland.Together.OpenAPI3.SCI.SciHelper sciHelper = Borland.Together.OpenAPI3.SCI.SciHelperAccess.SciHelper;
                if (sciHelper != null)
                {
                    SciProject sciProj = sciHelper.FindSciProject(project);
                    if (sciProj != null)
                    {
                        SciDelphiHelper delphiHelper = sciProj.GetLanguageHelper() as SciDelphiHelper;
                        if ((delphiHelper != null) &&
                            (!delphiHelper.IsDelphiDotNet(sciProj)))
                        {
                            return "DelphiWin32";
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Accepts only entities whose unique name has the metaclass "Project". Returns the first
        /// SciProject whose Name equals the entity's $name property, or null if there is none.
        /// </summary>
        public static SciProject getSciProject(Borland.Together.OpenAPI3.Model.Elements.Entity entity)
        {
            if ( (entity != null ) && ( "Project".Equals(entity.getUniqueName().getMetaclass())))
            {
                SciModel model = SciModelAccess.Model;
                if (model != null)
                {
                    foreach (SciProject p in model.Projects())
                    {
                        if (entity.getPropertyValue("$name").Equals(p.Name))
                        {
                            return p;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// The first item that is a SciElement or a SciProject decides the result. A SciElement
        /// yields its owning project, and items of any other type are skipped.
        /// </summary>
        public static SciProject getSciProjectFromSelection(System.Collections.IEnumerable selection)
        {
            if ( selection != null )
            {
                foreach (Object o in selection )
                {
                    if ( o is SciElement )
                        return ((SciElement)o).Project;
                    else if ( o is SciProject )
                        return (SciProject)o;
                }
            }
            return null;
        }

        /// <summary>
        /// A project maps to its root namespace, so callers get a SciElement for either kind of
        /// selection.
        /// </summary>
        public static SciElement getSciElement(Object o)
        {
            if (o is SciElement )
            {
                return (SciElement)o;
            }
            else if ( o is SciProject )
            {
                return ((SciProject)o).RootNamespace;
            }
            else
            {
                return null;
            }
        }
    }
}
