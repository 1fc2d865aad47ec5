namespace Garmenix.Com.Android;

public class Resource : _Microsoft.Android.Resource.Designer.ResourceConstant
{
}
