// Stand-in for the IDE's code model (namespace Borland.SCI): the elements that the model stand-in
// builds from a project's units and that the program, the converter and the analyzers read.
using System;
using System.Collections;
using System.Collections.Generic;
using Borland.SCI.Impl;

namespace Borland.SCI
{
    /// <summary>Where an element stands in its file: character offsets into the file's text (the
    /// end is exclusive) and its 1-based line. A unit spans its whole file; a class or a method
    /// spans its name.</summary>
    public class SciPositions
    {
        public int StartOffset;
        public int EndOffset;
        public int StartLine;
    }

    /// <summary>A source file of the model; QualifiedName is its full path.</summary>
    public class SciFile
    {
        private readonly string text;

        public SciFile(string fullPath, string text)
        {
            QualifiedName = fullPath;
            this.text = text;
        }

        public string QualifiedName { get; private set; }

        /// <summary>The file's original text, before any conditional or include is applied.</summary>
        public string GetText()
        {
            return text;
        }
    }

    public class SciObject
    {
        public SciProject Project { get; internal set; }
        /// <summary>The file the element is declared in (an include file when it was declared
        /// there); null for the root namespace.</summary>
        public SciFile ContainingFile { get; internal set; }
        /// <summary>Positions in ContainingFile; null for the root namespace.</summary>
        public SciPositions Positions { get; internal set; }
    }

    public class SciElement : SciObject
    {
        public string Name { get; internal set; }
        /// <summary>Unit, Unit.TName or Unit.TName.Method; empty for the root namespace.</summary>
        public string QualifiedName { get; internal set; }
    }

    /// <summary>The project's root namespace (its Namespaces are the units), or one unit.</summary>
    public class SciNamespace : SciElement
    {
        internal readonly List<SciNamespace> namespaces = new List<SciNamespace>();
        internal readonly List<SciClass> classes = new List<SciClass>();

        public SciNamespace[] Namespaces { get { return namespaces.ToArray(); } }
        public SciClass[] Classes { get { return classes.ToArray(); } }
        public bool Deleted { get; internal set; }
    }

    /// <summary>A class declared in a unit (TName = class ...), with its methods.</summary>
    public class SciClass : SciElement
    {
        internal readonly List<SciMember> members = new List<SciMember>();

        public SciMember[] Members { get { return members.ToArray(); } }

        /// <summary>A Delphi class is declared in one piece.</summary>
        public bool IsSingleParted { get { return true; } }
        public IEnumerable Parts { get { return new SciClassPart[0]; } }
    }

    /// <summary>A method declared by a class.</summary>
    public class SciMember : SciElement { }

    /// <summary>One part of a class split over several declarations; Delphi has none.</summary>
    public class SciClassPart { }

    /// <summary>A project of the model: its units under RootNamespace.</summary>
    public class SciProject
    {
        internal SciProject(VFS.PlatformProject platformProject)
        {
            PlatformProject = platformProject;
            RootNamespace = new SciNamespace { Project = this, Name = string.Empty, QualifiedName = string.Empty };
        }

        public VFS.PlatformProject PlatformProject { get; private set; }
        public string Name { get { return PlatformProject.Name; } }
        public string Language { get { return PlatformProject.Language; } }
        public SciNamespace RootNamespace { get; private set; }

        /// <summary>The class with that qualified name (compared ignoring case, as Delphi does), or
        /// null. Deep also looks below the units' namespaces.</summary>
        public SciClass FindClass(string qualifiedName, bool deep)
        {
            return FindClass(RootNamespace, qualifiedName, deep ? int.MaxValue : 1);
        }

        private static SciClass FindClass(SciNamespace ns, string qualifiedName, int levels)
        {
            foreach (SciClass c in ns.classes)
            {
                if (string.Equals(c.QualifiedName, qualifiedName, StringComparison.OrdinalIgnoreCase))
                    return c;
            }
            if (levels > 0)
            {
                foreach (SciNamespace sub in ns.namespaces)
                {
                    SciClass c = FindClass(sub, qualifiedName, levels - 1);
                    if (c != null)
                        return c;
                }
            }
            return null;
        }

        /// <summary>The helper registered for the project's language, or null.</summary>
        public object GetLanguageHelper()
        {
            return SciModelImpl.GetLanguageHelper(Language);
        }
    }

    public class SciDelphiHelper
    {
        public bool IsDelphiDotNet(SciProject project)
        {
            return bool.Parse(project.PlatformProject.GetIDEOption("IsDelphiDotNet"));
        }
    }

    public abstract class SciModel
    {
        public abstract IEnumerable<SciProject> Projects();
        public abstract void FireChangeEvent();
    }

    public static class SciModelAccess
    {
        public static SciModel Model { get; internal set; }
    }
}
