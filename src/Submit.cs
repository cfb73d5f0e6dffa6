/*
 * Declares an empty class with no fields or methods.
 */
namespace Garnonex
{
    using ManagedServices;
    using System.Security.Cryptography;

    class Submit
    {
    }
}
