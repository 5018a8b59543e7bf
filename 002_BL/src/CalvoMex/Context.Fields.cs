using LinqToTwitter;

namespace CalvoMex
{
    /// <summary>
    /// The LinqToTwitter context a Context queries through.
    /// </summary>
    public partial class Context
    {
        private readonly TwitterContext _context;
    }
}
