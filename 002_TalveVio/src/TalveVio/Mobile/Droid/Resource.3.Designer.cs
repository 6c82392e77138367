#pragma warning disable 1591

namespace TalveVio.Mobile.Droid {
    
    
    /// <summary>
    ///  Fake reference Resource Class for backward compatibility with Visual Studio 2013 and NuGet Packages.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "13.2.1.111")]
    public partial class Resource {
        
        public partial class Style {
            
            static Style() {
                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
            }
            
            private Style() {
            }
        }
    }
}
#pragma warning restore 1591
