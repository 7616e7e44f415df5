/*
 * Declares the ILoginPage interface, which has no members.
 */
namespace Caltalia.NET.Pages
{
    public interface ILoginPage
    {
    }
}
