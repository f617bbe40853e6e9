using System.Collections.Generic;
using RalnoVan.Model.WiFi;

namespace RalnoVan.Controller
{
   /// <summary>
   /// Just an EventArgs that includes a list of new AccessPoints
   /// </summary>
   public sealed class AccessPointAddedEventArgs :
       System.EventArgs
   {
      /// <summary>
      /// Holds a list of all new access points added.  Use this member to pull out new ones.
      /// </summary>
      public readonly List<AccessPoint> NewAccessPoints;

      /// <summary>
      /// Constructs the AccessPointAddedEventArgs with a given list of new access points
      /// </summary>
      /// <param name="aps">Pre-built list of new access points</param>
      public AccessPointAddedEventArgs(List<AccessPoint> aps)
      {
         // The list is stored as given, not copied, so later changes by the caller show through to
         // handlers.
         NewAccessPoints = aps;
      }
   }
}
