// Stands in for the Facebook SDK: the outcome of a Graph API call.
using UnityEngine;

namespace Facebook.Unity
{
    public interface IGraphResult : IResult
    {
        Texture2D Texture { get; }
    }
}
