// Stand-in for the maker's Garretor.Logging package, which is not to be had. Instance hands on to
// Microsoft.Extensions.Logging.Abstractions: its NullLoggerFactory unless a host program sets another.
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;

namespace Garretor.Logging
{
    public static class LoggerFactory
    {
        public static ILoggerFactory Instance { get; set; } = NullLoggerFactory.Instance;
    }
}
