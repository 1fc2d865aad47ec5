// Stand-in for java.security.spec.AlgorithmParameterSpec: marker for key and cipher parameters.
namespace Java.Security.Spec
{
    public interface IAlgorithmParameterSpec
    {
    }
}
