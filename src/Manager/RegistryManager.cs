/*
 * Declares a RegistryManager class that has no members.
 */
namespace TunesCare.Manager
{
    public class RegistryManager
    {
    }
}
