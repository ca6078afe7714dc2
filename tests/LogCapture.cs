using System;
using System.IO;
using Xunit;

// Engine state and singletons live for the whole process, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Captures what Debug writes to standard output while it is alive.
/// </summary>
public sealed class LogCapture : IDisposable
{
    private readonly TextWriter m_Original = Console.Out;
    private readonly StringWriter m_Writer = new StringWriter();

    public LogCapture() { Console.SetOut(m_Writer); }

    public string text { get { return m_Writer.ToString(); } }

    public int Count(string part)
    {
        int count = 0;
        for (int i = text.IndexOf(part); i >= 0; i = text.IndexOf(part, i + part.Length))
            count++;
        return count;
    }

    public void Dispose() { Console.SetOut(m_Original); }
}
