namespace de.brasavik.qualanor.aldaria.mobile
{
	[System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "1.0.0.0")]
	public class Resource : global::_Microsoft.Android.Resource.Designer.ResourceConstant
	{
		public Resource()
        {
        }
    }
}
