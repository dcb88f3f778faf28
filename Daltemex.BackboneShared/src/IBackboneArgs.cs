/*
 * Declares the machine, queue and response guid that backbone request arguments share.
 */
using System;

namespace Daltemex.BackboneShared
{
    public interface IBackboneArgs
    {
        String Machine { get; set; }
        String Queue { get; set; }
        String ResponseGuid { get; set; }
    }
}
