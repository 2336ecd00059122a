/*
 * Runs an analyzer plug-in on a JSON sample file and prints the plug-in's name, then its result as
 * indented JSON. Run finds the plug-in and its analysis method by their attributes, builds the
 * dependency record from the file and invokes the method by reflection. Main turns a DtpException
 * into exit code 1.
 */
namespace Torritix.TechHub.Example
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Text.Json;
    using System.Text.Json.Serialization;
    using System.Threading;
    using Torritix.Client.Framework.Interfaces;
    using Torritix.TechHub.Common.Attributes;
    using Torritix.TechHub.Sdk.Common.Identifiers;
    using Torritix.TechHub.Sdk.Exceptions;

    /// <summary>Does the TechHub host's part for the CPU analysis, on a JSON file of samples.</summary>
    public static class PluginHost
    {
        /// <summary>The JSON form of the sample file and of the result.</summary>
        public static readonly JsonSerializerOptions Options = new JsonSerializerOptions
        {
            PropertyNameCaseInsensitive = true,
            WriteIndented = true,
            Converters = { new ItemIdConverter() },
        };

        /// <summary>Prints the analysis of the sample file that the first argument names.</summary>
        public static int Main(string[] args)
        {
            try
            {
                var result = Run(JsonDocument.Parse(File.ReadAllText(args[0])).RootElement);
                Console.WriteLine(JsonSerializer.Serialize(result, Options));
                return 0;
            }
            catch (DtpException e)
            {
                // Only DtpException and its subclasses end here, with exit code 1; Run's
                // DoNotWrapExceptions lets them arrive unwrapped.
                Console.Error.WriteLine(e.Message);
                return 1;
            }
        }

        /// <summary>Creates the plug-in and runs its analysis on the item id, window and sample lists of the file.</summary>
        public static object? Run(JsonElement file)
        {
            // Single throws unless exactly one type in that assembly carries DtpPluginAttribute.
            var type = typeof(DtpPluginAttribute).Assembly.GetTypes().Single(t => t.IsDefined(typeof(DtpPluginAttribute)));
            Console.WriteLine(type.GetCustomAttribute<DtpPluginAttribute>()!.Name);
            var plugin = Activator.CreateInstance(type, new Agent());
            var method = type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .Single(m => m.IsDefined(typeof(AnalysisMethodAttribute)));
            // The analysis method must have exactly one parameter whose type is marked
            // AnalysisDependencies, and that type must have exactly one constructor.
            var dependencies = method.GetParameters().Select(p => p.ParameterType)
                .Single(t => t.IsDefined(typeof(AnalysisDependenciesAttribute))).GetConstructors().Single();
            // Each constructor parameter is filled from the file property of the same name and
            // deserialized to the parameter's type. JsonElement.GetProperty ignores
            // PropertyNameCaseInsensitive, so the names must match in case.
            var lists = dependencies.GetParameters().Select(p => file.GetProperty(p.Name!).Deserialize(p.ParameterType, Options)).ToArray();
            // The order must match the analysis method's parameters: item id, window start and
            // end, dependencies, token.
            var arguments = new object?[]
            {
                file.GetProperty("itemId").Deserialize<ItemId>(Options),
                file.GetProperty("fromTime").GetDateTimeOffset(),
                file.GetProperty("toTime").GetDateTimeOffset(),
                dependencies.Invoke(lists),
                CancellationToken.None,
            };
            // DoNotWrapExceptions makes an exception from the analysis surface as itself instead
            // of inside a TargetInvocationException, so Main can catch DtpException.
            return method.Invoke(plugin, BindingFlags.DoNotWrapExceptions, null, arguments, null);
        }

        private sealed class Agent : IAgent
        {
        }

        private sealed class ItemIdConverter : JsonConverter<ItemId>
        {
            public override ItemId Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options) => new ItemId(reader.GetString()!);

            public override void Write(Utf8JsonWriter writer, ItemId value, JsonSerializerOptions options) => writer.WriteStringValue(value.ToString());
        }
    }
}
