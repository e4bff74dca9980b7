// Stands in for the Facebook SDK: the outcome of an SDK call.
namespace Facebook.Unity
{
    public interface IResult
    {
        string Error { get; }
        bool Cancelled { get; }
    }
}
