// Namespaces that src imports (Scripts/Cosmo/Invisible.cs, cosmo/Scripts/Cosmo/MainScript.cs,
// Scripts/Custom/BaseMapManager.cs) but that hold no types of their own.
namespace melritec.unity.cosmo.Abil
{
}

namespace melritec.unity.cosmo.wiki
{
}

namespace melritec.wire
{
}
