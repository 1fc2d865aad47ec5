namespace Garmenix.Com.Droid;

public class Resource : _Microsoft.Android.Resource.Designer.ResourceConstant
{
}
