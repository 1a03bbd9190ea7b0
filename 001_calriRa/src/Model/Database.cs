using System;

namespace calriRa.Model
{
    /// <summary>
    /// The add-in's database; nothing opens one yet, so there is nothing to close.
    /// </summary>
    public class Database : IDisposable
    {
        public void Dispose()
        {
        }
    }
}
