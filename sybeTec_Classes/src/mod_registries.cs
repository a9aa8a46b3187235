#region


#endregion

namespace sybeTec_Classes
{
}
