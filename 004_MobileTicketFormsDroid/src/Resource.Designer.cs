#pragma warning disable 1591

[assembly: global::Android.Runtime.ResourceDesignerAttribute("MobileTicket.Forms.Droid.Resource", IsApplication=true)]

namespace MobileTicket.Forms.Droid {
	
	
	[System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "12.1.0.11")]
	public partial class Resource {
		
		static Resource() {
			global::Android.Runtime.ResourceIdManager.UpdateIdValues();
		}
	}
}
#pragma warning restore 1591
