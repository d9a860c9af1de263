// STAND-IN: replaces the client of the maker's licence server (the host that PageSentPSrvrName names) and of its
// client-information service. No such server can be had here, so this stand-in opens no connection: the licence
// check always refuses and the client information is never sent. No key exists that passes it.
namespace LicenceServer
{
   public class LicenceServerClient
   {
      public LicenceServerClient(string strHostName)
      {
         HostName = strHostName ?? "";
      }

      public string HostName { get; private set; }

      /// <summary>Asks the licence server whether the product may run: the stand-in always answers no.</summary>
      public bool CheckLicence(string strProduct, out string strReason)
      {
         strReason = HostName.Length == 0 ? "no licence server is set" : "the licence server " + HostName + " refused the licence";
         return false;
      }

      /// <summary>Sends the installation's client information: the stand-in sends nothing.</summary>
      public void SendClientInformations(string strProduct, string strMachineName)
      {
      }
   }
}
