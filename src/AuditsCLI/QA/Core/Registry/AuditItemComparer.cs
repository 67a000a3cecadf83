/*
 * Orders audit items by Name using culture-sensitive String.CompareTo, for sorting tree children;
 * any argument that is not an AuditItem compares as equal.
 */
using System;

namespace Branetec.Modeling.AuditsCLI.QA.Core.Registry
{
    #region AuditItemComparer
    public class AuditItemComparer : System.Collections.IComparer
    {
        public int Compare(System.Object x, System.Object y)
        {
            AuditItem a = x as AuditItem;
            AuditItem b = y as AuditItem;
      
            if ((a != null) && (b != null))
            {
                return a.Name.CompareTo(b.Name);
            }

            return 0;
        }
    }
	#endregion AuditItemComparer
}
