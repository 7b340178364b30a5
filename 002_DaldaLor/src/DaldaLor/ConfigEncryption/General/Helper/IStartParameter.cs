/*
 * Lookup of start parameters by name: a presence check and a value read.
 */
namespace DaldaLor.ConfigEncryption.General.Helper
{
    public interface IStartParameter
    {
        bool HasParameter(string parameterName);
        string GetParameter(string parameterName);
    }
}
