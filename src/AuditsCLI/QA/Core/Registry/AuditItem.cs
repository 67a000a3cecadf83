/*
 * Builds and holds a tree of audit items taken from analyzer registries. Folder nodes stand for
 * analyzer categories, and shortcut nodes stand for analyzer descriptors, each shortcut carrying
 * its descriptor's parameters as AuditParameters. The public constructor takes several registries,
 * merges categories that share a name into one folder, drops analyzers that do not support the
 * requested language, and sorts the whole tree by name. Callers then read Name, Id, Tag and
 * Parameters, and switch analyzers on or off through Enabled, which writes through to the
 * descriptor's own parameter.
 */
using System;
using Borland.Together.InternalAPI;

using com.borland.sapient.core;

namespace Branetec.Modeling.AuditsCLI.QA.Core.Registry
{

    #region AuditItem
    class AuditItem 
    {


        #region Methods

        /// <summary>
        /// Creates an empty node with no tag, name or parameters; its type stays at the enum
        /// default.
        /// </summary>
        internal AuditItem(AuditItem objParent)
        {
            m_objParent = objParent;
        }

        /// <summary>
        /// Root node: its Tag is the registry array, and it has no name or id. For each category of
        /// each registry in turn, the loop looks for an existing child with the same category name.
        /// A new name gets its own folder, which is kept only if at least one analyzer passed the
        /// language filter. A repeated name adds the new category's analyzers to the existing
        /// folder.
        /// </summary>
        internal AuditItem(AuditItem objParent, IAnalyzerRegistry[] registry, String lang, String platform)
        {
            m_objParent = objParent;
            m_objTag = registry;
            m_enType = AuditItemType.Folder;
            for (int j = 0; j < registry.Length; j++)
            {
                foreach (IAnalyzerCategory iac in registry[j].Categories)
                {
            
                    AuditItem objItem = null;
                    for (int i = 0; i < Count; i++)
                    {
                        // Every child of the root is a category folder, so each Tag here is an
                        // IAnalyzerCategory.
                        String name = ((IAnalyzerCategory)this[i].Tag).Name;
                        if (iac.Name.Equals(name))
                        {
                            objItem = this[i];
                            break;
                        }
                    }
                    if (objItem == null)
                    {
                        // Should also check if category has any analyzer descriptor.
                        AuditItem child = new AuditItem(this, iac, lang, platform);
                        // Because empty folders are dropped, a category with the same name in a
                        // later registry finds no match and builds a fresh folder.
                        if (child.Count > 0)
                        {
                            Add(child);
                        }
                    }
                    else
                    {
                        // Analyzers added to an existing folder are not checked against the ones
                        // already there, so same-named analyzers from two registries both appear.
                        foreach (IAnalyzerDescriptor analyzer in iac.getDescriptors(lang, platform))
                        {
                        
                            AuditItem objChild = new AuditItem(objItem, analyzer);
                            if (objChild.SupportLanguage(lang))
                            {
                                objItem.Add(objChild);
                            }
                        }
                    }
                }
            }
            // Sorting runs once, after all registries have been merged.
            sort();
        }

        /// <summary>
        /// Category folder: takes its name and id from the category, and gets one shortcut child
        /// for each descriptor that getDescriptors returns for lang and platform and that also
        /// passes SupportLanguage.
        /// </summary>
        private AuditItem(AuditItem objParent, IAnalyzerCategory category, String lang, String platform)
        {
            m_objParent = objParent;
            m_objTag = category;
            m_sName = category.Name;
            m_enType = AuditItemType.Folder;
            m_sId = category.Id;
            foreach (IAnalyzerDescriptor analyzer in category.getDescriptors(lang, platform))
            {
                AuditItem objChild = new AuditItem(this, analyzer);
                if (objChild.SupportLanguage(lang))
                {
                    Add(objChild);
                }
            }
        }


        private AuditItem(AuditItem objParent, IAnalyzerDescriptor analyzer)
        {
            m_objParent = objParent;

            // clone analyzer descr.
            IAnalyzerDescriptor cloned = analyzer.Clone() as IAnalyzerDescriptor;
            // The clone is used only when Clone returns an IAnalyzerDescriptor. Otherwise the
            // given descriptor itself becomes the Tag and supplies the parameters.
            if (cloned != null)
            {
                analyzer = cloned;
            }

            m_objTag = analyzer;
            m_sName = analyzer.Name;
            m_enType = AuditItemType.Shortcut;
            m_sId = analyzer.Id;
            IParameterRegistry pr = analyzer.ParameterRegistry;
            // Parameters wrap the kept descriptor's parameter registry, so values set through them
            // reach that descriptor.
            m_objParameters = new AuditParameters(pr);
        
        }

        /// <summary>
        /// Recurses before sorting, so the whole tree below this node is sorted.
        /// </summary>
        public void sort()
        {
            // Leaf nodes end the recursion.
            if (Count == 0)
            {
                return;
            }
            for(int i = 0; i < Count; i++)
            {
                this[i].sort();
            }
            // Children are ordered by Name through AuditItemComparer.
            this.m_arrChildren.Sort(new AuditItemComparer());
        }

        /// <summary>
        /// Re-reads name, id and parameters from the Tag. A new AuditParameters replaces the old
        /// one, so parameter objects fetched earlier no longer feed this item. Folder tags are left
        /// unchanged.
        /// </summary>
        public void UpdateFromTag()
        {
            IAnalyzerDescriptor analyzer = m_objTag as IAnalyzerDescriptor;
            if (analyzer != null)
            {
                m_sName = analyzer.Name;
                m_enType = AuditItemType.Shortcut;
                m_sId = analyzer.Id;
                IParameterRegistry pr = analyzer.ParameterRegistry;
                m_objParameters = new AuditParameters(pr);
            }
        }

        #endregion Methods

        #region Properties

        public String Name
        {
            get
            {
                return m_sName;
            }
            set
            {
                m_sName = value;
            }
        }

        public AuditItemType Type
        {
            get
            {
                return m_enType;
            }
            set
            {
                m_enType = value;
            }
        }

        public String Id
        {
            get
            {
                return m_sId;
            }
            set
            {
                m_sId = value;
            }
        }

        public AuditItem Parent
        {
            get
            {
                return m_objParent;
            }
        }

        public int Count
        {
            get
            {
                return this.m_arrChildren.Count;
            }
        }

        public AuditParameters Parameters
        {
            get
            {
                return m_objParameters;
            }
            set
            {
                m_objParameters = value;
            }
        }

        public Object Tag
        {
            get
            {
                return m_objTag;
            }
        }

        #endregion Properties

        #region Indexers

        public AuditItem this[int nIndex]
        {
            get
            {
                return this.m_arrChildren[nIndex] as AuditItem;
            }
        }

        #endregion Indexers

        #region Members

        public void Add(AuditItem objChild)
        {
            m_arrChildren.Add(objChild);
        }

        /// <summary>
        /// Folders always pass. A shortcut looks for its LANGUAGE parameter; if it has one, the
        /// child whose Name equals language decides, and the result is true only when that child's
        /// Value is exactly "true". A language missing from that parameter gives false, while no
        /// LANGUAGE parameter at all gives true. Example: children X="false" and Y="true" with
        /// language X gives false; with language Z it also gives false.
        /// </summary>
        public bool SupportLanguage(String language)
        {
            if (Type == AuditItemType.Folder)
            {
                return true;
            }

            if (Parameters != null)
            {
                for (int i = 0; i < Parameters.Count; i++)
                {
                    CommonParameter parms = Parameters[i];
                    if (AuditsRegistryFormat.LANGUAGE.Equals(parms.Name))
                    {
                        for (int j = 0; j < parms.Count; j++)
                        {
                            CommonParameter param = parms[j];
                            if ( language.Equals(param.Name) )
                            {
                                return "true".Equals(param.Value);
                            }
                        }
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// A switch kept apart from the parameters. When it is false, Enabled reads false whatever
        /// the ENABLED parameter says, and setting Enabled does not change it.
        /// </summary>
        internal bool SkuEnabled
        {
            get
            {
                return skuEnabled;
            }

            set
            {
                skuEnabled = value;
            }

        }

        /// <summary>
        /// The getter returns true only for a shortcut whose skuEnabled is set and whose ENABLED
        /// parameter has the Value "true"; a missing parameter means false. The setter ignores
        /// folders and writes "true" or "false" into that parameter, whose Value setter passes it
        /// on to the wrapped IParameter. With no ENABLED parameter, nothing changes.
        /// </summary>
        public bool Enabled
        {
            get
            {
                if (!skuEnabled)
                {
                    return false;
                }

                if (Type == AuditItemType.Folder)
                {
                    return false;
                }

                AuditParameters parms = Parameters;
                if (parms != null)
                {
                    for (int i = 0; i < parms.Count; i++)
                    {
                        CommonParameter param = parms[i];
                        if (AuditsRegistryFormat.ENABLED.Equals(param.Name))
                        {
                            return param.Value.Equals("true");
                        }
                    }
                }
                return false;
            }

            set
            {
                if (Type == AuditItemType.Folder)
                {
                    return;
                }

                if (Parameters != null)
                {
                    for (int i = 0; i < Parameters.Count; i++)
                    {
                        CommonParameter param = Parameters[i];
                        if (AuditsRegistryFormat.ENABLED.Equals(param.Name))
                        {
                            if (value)
                            {
                                param.Value = "true";
                            }
                            else
                            {
                                param.Value = "false";
                            }
                            return;
                        }
                    }
                }
            }
        }

        #endregion Members

        #region Attributes

        private String m_sId;
        private String m_sName;
        private AuditItemType m_enType; // Folder or Shortcut
        /// <summary>
        /// Child nodes; all are AuditItem instances because Add accepts only AuditItem.
        /// </summary>
        private System.Collections.ArrayList m_arrChildren = new System.Collections.ArrayList();
        private AuditParameters m_objParameters;
        private AuditItem m_objParent;
        /// <summary>
        /// Holds the registry array for the root, an IAnalyzerCategory for folders and an
        /// IAnalyzerDescriptor for shortcuts. It is null for nodes made with the one-argument
        /// constructor.
        /// </summary>
        private Object m_objTag;

        private bool skuEnabled = true;

        #endregion Attributes

    }
    #endregion AuditItem
}
