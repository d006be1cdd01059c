/*
 * Lets a type expose its image location as a read-only Uri.
 */
using System;

namespace Alsaren.Models.Base
{
    public interface IUriContainer
    {
        Uri ImageSource { get; }
    }
}
