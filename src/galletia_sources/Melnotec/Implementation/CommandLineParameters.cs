using System;
using System.Collections.Generic;
using System.Linq;
using Enterprise.Common;
using Enterprise.Common.Collections;

namespace Enterprise.Melnotec.Implementation
{
    /// <summary>
    /// Provides access to command line arguments.
    /// </summary>
    public sealed class CommandLineParameters
    {
        private readonly IEnumerable<string> _rawArguments;

        /// <summary>
        /// Key-Value parameters collection.
        /// </summary>
        public IDictionary<string, string> Keys { get; } = new Dictionary<string, string>();

        /// <summary>
        /// Item or values collection.
        /// </summary>
        public ICollection<string> Items { get; } = new List<string>();

        /// <summary>
        /// Initializes a new instance of <see cref="CommandLineParameters" /> class.
        /// </summary>
        /// <param name="arguments">The list of arguments.</param>
        /// <param name="flagKeys">The list of all flag keys.</param>
        public CommandLineParameters(string[] arguments, string[] flagKeys)
        {
            // Kept so that ToString can reproduce the arguments as given.
            _rawArguments = arguments;

            using (var enumerator = _rawArguments.GetEnumerator())
            {
                if (!enumerator.MoveNext())
                {
                    throw new ArgumentException("Command argument should be specified.");
                }
                // The first argument is always the command, lowercased. An empty array throws.
                Command = enumerator.Current.ToLowerInvariant();

                while (enumerator.MoveNext())
                {
                    // A key has no other slash: an absolute path of this machine, like /tmp/file, is an item.
                    if (enumerator.Current.StartsWith("/", StringComparison.OrdinalIgnoreCase) && enumerator.Current.IndexOf('/', 1) < 0)
                    {
                        // Key names are lowercased, so lookups and flagKeys must use lowercase
                        // names. A lone "/" becomes the empty key.
                        var keyName = enumerator.Current.TrimStart('/').ToLowerInvariant();
                        if (flagKeys.Contains(keyName))
                        {
                            Keys.Add(keyName, string.Empty);
                        }
                        else
                        {
                            // The next argument becomes the value even if it starts with '/', e.g.
                            // "/report /out" gives "/out". A key in last position gets an empty
                            // value. A repeated key, in any case, makes Add throw.
                            Keys.Add(keyName, (enumerator.MoveNext() ? enumerator.Current : string.Empty).ToLowerInvariant());
                        }
                    }
                    else
                    {
                        // Items keep their original case and order.
                        Items.Add(enumerator.Current);
                    }
                }
            }
        }

        /// <summary>
        /// Specified command.
        /// </summary>
        public string Command { get; }

        /// <summary>
        /// Checks that command line arguments contains only keys from the list.
        /// </summary>
        /// <param name="supportedKeys">The list of supported keys.</param>
        public void CheckThatContainsOnlySpecifiedKeys(params string[] supportedKeys)
        {
            // The comparison is case-sensitive, so supportedKeys must be lowercase. Only the first
            // unsupported key is reported.
            var providedUnsupportedKey = Keys
                .Keys
                .FirstOrDefault(providedKey => !supportedKeys.Contains(providedKey));

            if (providedUnsupportedKey != null)
            {
                throw new ArgumentException("Unknown key '/" + providedUnsupportedKey + "'.");
            }
        }

        /// <summary>
        /// Gets a value for specified key.
        /// </summary>
        /// <param name="keyName">The key name.</param>
        /// <returns>Specified value or empty string if key is absent.</returns>
        public string GetKeyValueOrEmpty(string keyName)
        {
            string result;
            if (!Keys.TryGetValue(keyName, out result))
            {
                return string.Empty;
            }
            return result;
        }

        /// <summary>
        /// Converts specified key value to nonnegative value.
        /// </summary>
        /// <param name="keyName">Key name.</param>
        /// <returns>Nonnegative value associated with specified key.</returns>
        public int GetNonnegativeKeyValue(string keyName)
        {
            int keyValue;

            // "/n 5" gives 5. "/n -1" fails the next check. An absent key yields an empty string
            // and fails this parse.
            Guard.CheckTrue<ArgumentException>(
                int.TryParse(GetKeyValueOrEmpty(keyName), out keyValue),
                () => new ArgumentException("Value for " + keyName + " not specified or has wrong format."));

            Guard.CheckTrue<ArgumentException>(keyValue >= 0,
                () => new ArgumentException(keyName + " value shall be nonnegative."));

            return keyValue;
        }

        /// <summary>
        /// Checks that command line arguments contain exactly one key from the list.
        /// </summary>
        /// <param name="mutuallyExclusiveKeys">The keys of which exactly one is expected.</param>
        public void CheckThatContainsOnlyOneFromMutuallyExclusiveKeys(params string[] mutuallyExclusiveKeys)
        {
            // Counts how many of the listed keys are present. Exactly one must be.
            Guard.CheckTrue<ArgumentException>(
                mutuallyExclusiveKeys.Count(Keys.ContainsKey) == 1,
                () => new ArgumentException("Exactly one of the keys " + FormatKeys(mutuallyExclusiveKeys) + " shall be specified."));
        }

        /// <summary>
        /// Checks that command line arguments contain at most one key from the list.
        /// </summary>
        /// <param name="mutuallyExclusiveKeys">The keys of which at most one is allowed.</param>
        public void CheckDoesNotContainMutuallyExclusiveKeys(params string[] mutuallyExclusiveKeys)
        {
            Guard.CheckTrue<ArgumentException>(
                mutuallyExclusiveKeys.Count(Keys.ContainsKey) <= 1,
                () => new ArgumentException("The keys " + FormatKeys(mutuallyExclusiveKeys) + " are mutually exclusive."));
        }

        /// <summary>
        /// Checks that command line arguments contain at most one item from the list, in any case.
        /// </summary>
        /// <param name="mutuallyExclusiveItems">The items of which at most one is allowed.</param>
        public void CheckDoesNotContainMutuallyExclusiveItems(params string[] mutuallyExclusiveItems)
        {
            // Unlike keys, items match ignoring case. Each matching item counts, so giving the
            // same item twice also fails.
            Guard.CheckTrue<ArgumentException>(
                Items.Count(item => mutuallyExclusiveItems.Contains(item, StringComparer.OrdinalIgnoreCase)) <= 1,
                () => new ArgumentException("The items " + FormatKeys(mutuallyExclusiveItems) + " are mutually exclusive."));
        }

        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        public override string ToString()
        {
            // Includes the command and keeps values unlowercased.
            return _rawArguments.JoinToString(" ");
        }

        /// <summary>
        /// For example, ["a", "b"] gives "'/a', '/b'". Items are formatted with the slash as well.
        /// </summary>
        private static string FormatKeys(IEnumerable<string> mutuallyExclusiveKeys)
        {
            return mutuallyExclusiveKeys
                .Select(key => "'/" + key + "'")
                .JoinToString(", ");
        }
    }
}
