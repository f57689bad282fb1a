/*
 * Works out, from the input elements and the last emission, an optional result to emit.
 */
namespace QuavoVio.Rx
{
    public interface IEmissionPolicy<TInput, TResult>
    {
        OptionalValue<TResult> ApplyPolicy(System.Collections.Generic.IEnumerable<TInput> elements, TResult lastEmission);
    }
}
