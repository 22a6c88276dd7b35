/*
 * Host is 0 and Guest 1, so default values mean Host.
 */
namespace App.View.Control
{
    internal enum MultiType
    {
        Host = 0,
        Guest = 1
    }
}
