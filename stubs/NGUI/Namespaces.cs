// Stand-in for NGUI: namespaces that src imports but that hold none of the types it uses.
namespace melritec.unity.NGUI
{
}

namespace melritec.unity.NGUI.Common
{
}

namespace melritec.unity.NGUI.Value
{
}
