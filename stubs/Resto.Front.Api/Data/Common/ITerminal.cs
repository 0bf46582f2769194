// Stand-in for iikoFront's plug-in API (Resto.Front.Api): the terminal.
using System;

namespace Resto.Front.Api.Data.Common
{
    public interface ITerminal
    {
        Guid Id { get; }
    }
}
