/*
 * Produces a set of cheats as an enumerable sequence.
 */
using System.Collections.Generic;

namespace CheatSystem
{
    public interface ICheatGenerator
    {
        IEnumerable<ICheat> GenerateCheats();
    }
}
