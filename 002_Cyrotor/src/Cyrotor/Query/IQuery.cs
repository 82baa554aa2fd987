/*
 * A query runs against an Engine and returns its results as untyped objects.
 */
using System.Collections.Generic;

namespace Cyrotor.Query
{
    public interface IQuery
    {
        List<object> Execute(Engine engine);
    }
}
