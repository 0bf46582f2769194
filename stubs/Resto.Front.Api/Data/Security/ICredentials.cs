// Stand-in for iikoFront's plug-in API (Resto.Front.Api): whose name an edit is made in.
namespace Resto.Front.Api.Data.Security
{
    public interface ICredentials
    {
    }
}
