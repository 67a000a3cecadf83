/*
 * Mirrors an analyzer IParameter as strings for display and editing, and writes edits back to it.
 * The constructor copies id, name, type, supported languages and the current value, plus min and
 * max for numbers. Enum choices become child items, and list elements become child
 * CommonParameters built recursively. Setting Value stores the string and, when the item wraps an
 * IParameter, parses it to the matching type and sets it on that parameter; a list parameter is
 * instead rebuilt from its children.
 */
using System;

using Borland.Together.InternalAPI;
using Borland.Together.OpenAPI3;
using Borland.Together.OpenAPI3.Model;
using Borland.Together.OpenAPI3.Model.Elements;
using Borland.Together.OpenAPI3.Model.Utils;
using Borland.Together.OpenAPI3.Config;
using Borland.Together.OpenAPI3.IDECore;
using Borland.Together.OpenAPI3.IDECore.Project;

using com.borland.sapient.util;
using com.borland.sapient.core;
using com.borland.sapient.core.misc;

namespace Branetec.Modeling.AuditsCLI.QA.Core.Registry
{
    #region CommonParameter
    public class CommonParameter
    {
        private string m_sName;
        private string m_sDisplayName;
        private AuditParameterType m_enType;
        private string m_sValue;
        private string m_sMinValue;
        private System.Collections.ArrayList m_arrChildren = new System.Collections.ArrayList();
        private string m_sMaxValue;
        /// <summary>
        /// Supported-languages value, copied as given from the IParameter.
        /// </summary>
        private int m_nLangs;
        /// <summary>
        /// The analyzer parameter that this item writes to. It is null for items made with the
        /// default constructor, such as enum choices, and the List branch of Value sets it for list
        /// children.
        /// </summary>
        private IParameter m_objTag;
	
        public CommonParameter()
        {
        }

        /// <summary>
        /// Name holds the parameter's Id, and DisplayName holds its Name. The type is first cast
        /// straight from p.Type and then replaced by the switch for the six known kinds. Any other
        /// kind keeps the cast value and gets no Value.
        /// </summary>
        public CommonParameter(IParameter p)
        {
            m_objTag = p;
            m_sDisplayName = p.Name;
            m_sName = p.Id;
            m_enType = (AuditParameterType) p.Type;
            m_nLangs = p.supportedLanguages();

            switch (p.Type)
            {
                default:
                    break;
                case IParameterTypes.INTEGER:
                
                    this.m_enType = AuditParameterType.Integer;
                
                    IIntegerParameter ip = p as IIntegerParameter;
				
                    this.m_sValue = "" + ip.getValue();

                    this.m_sMinValue = "" + ip.MinValue;
                    this.m_sMaxValue = "" + ip.MaxValue;

                    break;
			
                case IParameterTypes.BOOLEAN:
                
                    this.m_enType = AuditParameterType.Boolean;
				
                    IBooleanParameter bp = p as IBooleanParameter;
				
                    if (bp.getValue() == true)
                    {
                        this.m_sValue = "true";
                    }
                    else
                    {
                        this.m_sValue = "false";
                    }
				
                    break;
                
                case IParameterTypes.STRING:
                
                    this.m_enType = AuditParameterType.String;
				
                    IStringParameter sp = p as IStringParameter;
				
                    this.m_sValue = sp.getValue();
                    break;
                
                case IParameterTypes.REAL:
                
                    this.m_enType = AuditParameterType.Real;
				
                    IRealParameter rp = p as IRealParameter;
				
                    // Real values become text through concatenation, which uses the current
                    // culture, and the Value setter parses them back with double.Parse under that
                    // same culture. So 2.5 shows as "2,5" wherever the comma is the decimal
                    // separator, and it still round-trips.
                    this.m_sValue = "" + rp.getValue();

                    this.m_sMinValue = "" + rp.MinValue;
                    this.m_sMaxValue = "" + rp.MaxValue;

                    break;

                case IParameterTypes.ENUM:
                
                    this.m_enType = AuditParameterType.Enum;
				
                    IEnumParameter ep = p as IEnumParameter;
                    // Each allowed value becomes a String-typed child with no IParameter of its
                    // own. These children only describe the choices; the selected value lives in
                    // this item's Value.
                    String[] values = ep.EnumValues;
                    for (int i = 0; i < values.Length; i++)
                    {
                        CommonParameter epar = new CommonParameter();
                        epar.Type = AuditParameterType.String;
                        epar.Value = values[i];
                        this.Add(epar);
                    }
				
                    this.m_sValue = ep.getValue();
                
                    break;
                
                case IParameterTypes.LIST:
                    this.m_enType = AuditParameterType.List;
				
                    IListParameter lp = p as IListParameter;
                    // List elements become child CommonParameters, each wrapping its own
                    // IParameter. The list item itself gets no Value.
                    foreach (IParameter aParm in lp.getParameters(true) )
                    {
                        CommonParameter apar = new CommonParameter(aParm);
                        this.Add(apar);
                    }
                    break;
                
            }
        }
        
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

        public String DisplayName
        {
            get
            {
                return m_sDisplayName;
            }
            set
            {
                m_sDisplayName = value;
            }
        }

        public AuditParameterType Type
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

        public String Value
        {
            get
            {
                return m_sValue;
            }
            set
            {
                m_sValue = value;
                // Without a wrapped IParameter, only the stored string changes.
                if (m_objTag != null)
                {
                    if (AuditParameterType.Integer.Equals(this.Type))
                    {
                        IIntegerParameter p = m_objTag as IIntegerParameter;
                        // The string is stored before parsing. Text that long.Parse rejects throws
                        // FormatException, leaving the new text in this item but the IParameter
                        // unchanged; the Real branch behaves the same way with double.Parse.
                        p.setValue(long.Parse(m_sValue));
                        return;
                    }
                    if (AuditParameterType.Boolean.Equals(this.Type))
                    {
                        IBooleanParameter p = m_objTag as IBooleanParameter;
                        // Anything other than exactly "true" writes false.
                        p.setValue("true".Equals(m_sValue));
                        return;
                    }
                    if (AuditParameterType.String.Equals(this.Type))
                    {
                        IStringParameter p = m_objTag as IStringParameter;
                        p.setValue(m_sValue);
                        return;
                    }
                    if (AuditParameterType.Real.Equals(this.Type))
                    {
                        IRealParameter p = m_objTag as IRealParameter;
                        p.setValue(double.Parse(m_sValue));
                        return;
                    }
                    if (AuditParameterType.Enum.Equals(this.Type))
                    {
                        IEnumParameter p = m_objTag as IEnumParameter;
                        p.setValue(m_sValue);
                        return;
                    }
                    if (AuditParameterType.List.Equals(this.Type))
                    {
                        IListParameter p = m_objTag as IListParameter;
                        // Rebuilds the list from the children, each with its own parameter or, when
                        // it has none, a new string parameter; child values, not the value given
                        // here, are what end up in the list.
                        p.clear();
                        for (int i = 0; i < m_arrChildren.Count; i++)
                        {
                            CommonParameter par = m_arrChildren[i] as CommonParameter;
                            // A new parameter uses the child's Name as both id and name.
                            IParameter sp = par.m_objTag != null ? par.m_objTag : ParameterFactory.createStringParameter(par.Name, par.Name);
                            sp.setValue(par.Value);
                            par.m_objTag = sp;
                            p.addParameter(sp);
                        }
                        return;
                    }
                }
            }
        }

        public String MinValue
        {
            get
            {
                return m_sMinValue;
            }
        }

        public String MaxValue
        {
            get
            {
                return m_sMaxValue;
            }
        }

        public int Languages
        {
            get
            {
                return m_nLangs;
            }
            set
            {
                m_nLangs = value;
            }
        }

        /// <summary>
        /// The children are either enum choices or list elements, depending on Type.
        /// </summary>
        public int Count
        {
            get
            {
                return this.m_arrChildren.Count;
            }
        }

        public CommonParameter this[int nIndex]
        {
            get
            { 
                return this.m_arrChildren[nIndex] as CommonParameter;
            }
        }

        public void Add(CommonParameter objChild)
        {
            m_arrChildren.Add(objChild);
        }

        /// <summary>
        /// Removes only the children. A wrapped list parameter changes only on the next Value
        /// assignment, when it is rebuilt from the children that remain.
        /// </summary>
        public void Clear()
        {
            m_arrChildren.Clear();
        }
    }
    #endregion CommonParameter
}
