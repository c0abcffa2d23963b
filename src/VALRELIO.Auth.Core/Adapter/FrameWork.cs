/*
 * Lists the two frameworks, with Web as 0 and Client as 1.
 */
namespace VALRELIO.Auth.Core.Adapter
{
    internal enum FrameWork
    {
        Web = 0,
        Client = 1
    }
}
