/*
 * Receives values through OnNext alone, with no error or completion callback.
 */
namespace SimpleRx
{
    public interface IObserver<T>
    {
        void OnNext(T next);
    }
}
