// Stand-in for the analyzer engine's model converter (com.borland.sapient.converter.sci): turns the
// code model into the declarations the analyzers walk.
using System;
using System.Collections.Generic;
using Borland.SCI;
using com.borland.sapient.apt;

namespace com.borland.sapient.converter.sci
{
    public static class IConverterConstants
    {
        public const int DontHoldDeep = 0;
    }

    /// <summary>The engine's language codes for the model's language names.</summary>
    public static class LanguageConverter
    {
        public const int Unknown = 0;
        public const int Delphi = 1;

        /// <summary>The code of a language name (any case), or Unknown.</summary>
        public static int getAptLanguage(string language)
        {
            return string.Equals(language, "delphi", StringComparison.OrdinalIgnoreCase) ? Delphi : Unknown;
        }
    }

    /// <summary>Converts one project of the model. Each element gets one declaration, made on the
    /// first request and given again on later ones.</summary>
    public class SciToApt
    {
        private SciProject project;
        private readonly Dictionary<SciElement, AptDeclaration> converted = new Dictionary<SciElement, AptDeclaration>();

        public SciToApt(SciModel model, SciProject project, bool translateStdFunction, int holdMode)
        {
            this.project = project;
        }

        /// <summary>A model holding the declaration of each unit of the project.</summary>
        public AptModel convertModel()
        {
            AptModel model = new AptModel();
            foreach (SciNamespace unit in project.RootNamespace.Namespaces)
            {
                model.Declarations.Add(convertDeclaration(unit));
            }
            return model;
        }

        /// <summary>The declaration of a namespace (below it: its namespaces, then its classes), a
        /// class (its methods) or a method.</summary>
        public AptDeclaration convertDeclaration(SciElement element)
        {
            AptDeclaration declaration;
            if (converted.TryGetValue(element, out declaration))
                return declaration;
            declaration = new AptDeclaration(element.Name, element.QualifiedName, element, element.ContainingFile != null);
            converted.Add(element, declaration);
            SciNamespace ns = element as SciNamespace;
            SciClass sciClass = element as SciClass;
            if (ns != null)
            {
                foreach (SciNamespace sub in ns.Namespaces)
                    declaration.Declarations.Add(convertDeclaration(sub));
                foreach (SciClass c in ns.Classes)
                    declaration.Declarations.Add(convertDeclaration(c));
            }
            else if (sciClass != null)
            {
                foreach (SciMember member in sciClass.Members)
                    declaration.Declarations.Add(convertDeclaration(member));
            }
            return declaration;
        }

        /// <summary>Lets go of the project and of the declarations made.</summary>
        public void cleanup()
        {
            converted.Clear();
            project = null;
        }
    }
}
