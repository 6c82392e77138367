// Stand-in for Syncfusion.Licensing (not the real library). There is no valid Syncfusion licence
// key and none may be made, so RegisterLicense accepts no key: it only records that registration
// was attempted, and the controls keep running unlicensed.
namespace Syncfusion.Licensing
{
    public static class SyncfusionLicenseProvider
    {
        public static void RegisterLicense(string licenseKey)
        {
            LicenseState.RecordRegistrationAttempt();
        }
    }
}
