// Stand-in for Syncfusion.Licensing (not the real library): the licence state the stand-in
// Syncfusion controls read. It is never "licensed"; each control says so once on the device log.
using System;
using System.Collections.Generic;

namespace Syncfusion.Licensing
{
    internal static class LicenseState
    {
        private static readonly object gate = new object();
        private static readonly HashSet<string> reportedControls = new HashSet<string>();
        private static volatile bool registrationAttempted;

        /// <summary>
        /// Always false: no key passes, whatever RegisterLicense was given.
        /// </summary>
        internal static bool IsLicensed => false;

        internal static void RecordRegistrationAttempt()
        {
            registrationAttempted = true;
        }

        /// <summary>
        /// Writes the unlicensed notice for a control type to the device log (stderr), once per
        /// control type and process.
        /// </summary>
        internal static void NoteControlCreated(string controlName)
        {
            if (IsLicensed)
            {
                return;
            }

            lock (gate)
            {
                if (!reportedControls.Add(controlName))
                {
                    return;
                }
            }

            var reason = registrationAttempted
                ? "RegisterLicense was called, but with no valid key"
                : "RegisterLicense has not been called";
            Console.Error.WriteLine($"[Syncfusion] {controlName} runs unlicensed: {reason}.");
        }
    }
}
