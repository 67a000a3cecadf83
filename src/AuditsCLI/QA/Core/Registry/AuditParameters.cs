/*
 * Wraps an analyzer's parameter registry in a flat, indexable list of AuditParameter objects.
 * AuditParameter adds a fallback display name on top of CommonParameter. CommonParameters stores
 * the list, and AuditParameters fills it, in order, from every parameter the registry returns.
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

using Branetec.Modeling.AuditsCLI.Resources;

namespace Branetec.Modeling.AuditsCLI.QA.Core.Registry {
  #region AuditParameters
  public class AuditParameter : CommonParameter {
    public AuditParameter()
    {
    }

    public AuditParameter(IParameter p)
      : base(p)
    {

      // A blank display name is replaced: the severity parameter gets a localized label, and any
      // other parameter gets its Id.
      if (DisplayName == null || DisplayName.Length == 0)
      {
        if (AuditsRegistryFormat.SEVERITY.Equals(Name))
        {
                DisplayName = QAResources.GetString("audit.severity.parameter");
        }
        else
        {
          DisplayName = p.Id;
        }
      }
    }


  }

  public class CommonParameters
  {
    private System.Collections.ArrayList m_arrChildren = new System.Collections.ArrayList();
    
    public CommonParameters()
    {
    }

    public int Count
    {
      get
      {
        return m_arrChildren.Count;
      }
    }

    public CommonParameter this[int nIndex]
    {
      get
      {
        // Items are read back with "as AuditParameter", so a plain CommonParameter added here
        // comes back as null.
        return m_arrChildren[nIndex] as AuditParameter;
      }
    }

    public void Add(CommonParameter objChild)
    {
      m_arrChildren.Add(objChild);
    }


  }

  public class AuditParameters : CommonParameters
  {
    public AuditParameters()
    {
    }

    public AuditParameters(IParameterRegistry pr)
    {
      foreach (IParameter p in pr.getParameters(true))
      {
        Add(new AuditParameter(p));
      }
    }
  }
	#endregion AuditParameters
}
