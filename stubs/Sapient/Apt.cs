// Stand-in for the analyzer engine's abstract program tree (namespace com.borland.sapient.apt):
// the declarations that the converter makes of the code model and the analyzers walk.
using System.Collections.Generic;

namespace com.borland.sapient.apt
{
    public class AptDeclaration
    {
        private readonly object underlying;
        private readonly bool sources;

        public AptDeclaration(string name, string qualifiedName, object underlying, bool hasSources)
        {
            Name = name;
            QualifiedName = qualifiedName;
            this.underlying = underlying;
            this.sources = hasSources;
            Declarations = new List<AptDeclaration>();
        }

        public string Name { get; private set; }
        public string QualifiedName { get; private set; }

        /// <summary>The declarations below this one.</summary>
        public List<AptDeclaration> Declarations { get; private set; }

        public bool hasSources()
        {
            return sources;
        }

        public object getUnderlyingObject()
        {
            return underlying;
        }
    }

    public class AptModel
    {
        public AptModel()
        {
            Declarations = new List<AptDeclaration>();
        }

        public List<AptDeclaration> Declarations { get; private set; }
    }
}
