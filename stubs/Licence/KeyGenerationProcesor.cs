// Stand-in for the maker's licence check, which can't be had here. It refuses every key, so the
// program always stops at 'License key Invalid'. It is compiled into DosiBase.exe.
namespace DosiBase.Local
{
    public class LocalKeyData
    {
        public bool KeyIsValid { get; private set; }
    }

    public class KeyGenerationProcesor
    {
        public LocalKeyData ValidateKey(string key, object data)
        {
            return new LocalKeyData();
        }
    }
}
