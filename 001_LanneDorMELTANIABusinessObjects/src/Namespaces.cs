// Namespaces that files of the first commit import and that hold nothing of their own.
namespace LanneDor.MELTANIA.BusinessObjects.Exceptions
{
}

namespace LanneDor.MELTANIA.BusinessObjects.DbContexts
{
}
