/*
 * Wraps a BigNumber stored with a random positive key added, and converts to and from BigNumber
 * implicitly, so callers use it like the plain value.
 */
using System;

public struct ObscuredBigNumber
{
    /// <summary>
    /// One shared generator; System.Random isn't thread-safe, hence the lock.
    /// </summary>
    private static readonly Random s_random = new Random();

    public static readonly ObscuredBigNumber ZERO = new ObscuredBigNumber(BigNumber.ZERO);

    // the value is kept shifted by a random key so that it can't be found in memory
    private BigNumber m_hiddenValue;
    private int m_cryptoKey;

    public ObscuredBigNumber(BigNumber value)
    {
        lock (s_random)
        {
            m_cryptoKey = s_random.Next(1, int.MaxValue);
        }

        // Each construction draws a new key, so the same value is stored differently each time.
        m_hiddenValue = value + m_cryptoKey;
    }

    public BigNumber ToBigNumber()
    {
        return m_hiddenValue - m_cryptoKey;
    }

    public static implicit operator ObscuredBigNumber(BigNumber value)
    {
        return new ObscuredBigNumber(value);
    }

    public static implicit operator BigNumber(ObscuredBigNumber value)
    {
        return value.ToBigNumber();
    }

    public override string ToString()
    {
        return ToBigNumber().ToString();
    }
}
