/*!
 * \brief Потокобезопасное значение
 */
public class AtomicValue<T>
{
    /// <summary>
    /// Read and written only under a lock on this instance, so one get or set never overlaps
    /// another.
    /// </summary>
    private T m_Value;

    public T Value
    {
        get
        {
            lock (this)
            {
                return m_Value;
            }
        }

        set
        {
            lock (this)
            {
                m_Value = value;
            }
        }
    }
}
