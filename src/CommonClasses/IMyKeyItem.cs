/*
 * Contract for items that expose a read-only key of type K.
 */
namespace CommonClasses
{
    public interface IMyKeyItem<K>
    {
        K p_Key { get; }
    }
}
