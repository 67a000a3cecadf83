// Stand-in for the IDE's code model (namespace Borland.SCI): the elements that the model stand-in
// builds from a project's units and that the program, the converter and the analyzers read.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Borland.SCI
{
    /// <summary>Where an element stands in its file: character offsets and 1-based lines.</summary>
    public class SciPositions
    {
        public int StartOffset;
        public int EndOffset;
        public int StartLine;
        public int EndLine;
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

        public string GetText()
        {
            return text;
        }
    }

    public class SciObject
    {
        public SciProject Project { get; internal set; }
        public SciFile ContainingFile { get; internal set; }
        public SciPositions Positions { get; internal set; }
    }

    public class SciElement : SciObject
    {
        public string Name { get; internal set; }
        public string QualifiedName { get; internal set; }
    }

    /// <summary>The project's root namespace, or one unit.</summary>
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
