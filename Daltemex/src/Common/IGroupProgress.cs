/*
 * Progress made up of child progress items, which are exposed through the Children sequence.
 */
using System;
using System.Collections.Generic;


namespace Daltemex.Common
{

    public interface IGroupProgress : IProgress
    {
        IEnumerable<IProgress> Children { get; }
    }
}
