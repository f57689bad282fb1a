namespace SimpleRx.Subjects
{
    /// <summary>
    /// Both ends of a stream: values pushed in through OnNext go out to every subscriber.
    /// </summary>
    public interface ISubject<T> : IObserver<T>, IObservable<T>
    {
    }
}
