/*
 * List of cluster byte offsets in the data file, in chain order.
 */
using System.Collections.Generic;

namespace DevExpress.SolriNex.StructuralParser
{
  public class ClusterList : List<long>
  {
  }
}
