using System.Data.SQLite;

namespace sybeTec_Classes
{
}
