// Namespaces that files of the first commit import and that hold nothing of their own.
namespace LanneDor.MELTANIA.DataAccessObjects.DatabaseContexts
{
}

namespace LanneDor.MELTANIA.DataAccessObjects.AuthUserDatabase
{
}
