/*
 * A fluent wrapper that changes one JsonSerializerOptions instance. A Create overload picks the
 * starting options, and the setters change them and return the builder for chaining. The result is
 * taken either as that same live instance or as a copy.
 */
using System;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace DORNEVAN.Common.Json
{
    public sealed class JsonSerializerOptionsBuilder
    {
        private readonly JsonSerializerOptions options;

        private JsonSerializerOptionsBuilder(JsonSerializerOptions options)
        {
            this.options = options ?? throw new ArgumentNullException(nameof(options));
        }

        public static JsonSerializerOptionsBuilder Create()
        {
            return new JsonSerializerOptionsBuilder(new JsonSerializerOptions());
        }

        /// <summary>
        /// Copies the given options, so later builder calls leave the caller's instance unchanged.
        /// </summary>
        public static JsonSerializerOptionsBuilder Create(JsonSerializerOptions outter)
        {
            return new JsonSerializerOptionsBuilder(new JsonSerializerOptions(outter));
        }

        public static JsonSerializerOptionsBuilder Create(JsonSerializerDefaults defaults)
        {
            return new JsonSerializerOptionsBuilder(new JsonSerializerOptions(defaults));
        }

        public JsonSerializerOptionsBuilder SetNamingConvention<T>(T namingPolicy) where T : JsonNamingPolicy
        {
            options.PropertyNamingPolicy = namingPolicy;
            return this;
        }

        public JsonSerializerOptionsBuilder SetCaseSensitive(bool isCaseSensitive)
        {
            // Inverts the flag: passing true sets PropertyNameCaseInsensitive to false.
            options.PropertyNameCaseInsensitive = !isCaseSensitive;
            return this;
        }

        public JsonSerializerOptionsBuilder AddConverter<T>(T converter) where T : JsonConverter
        {
            options.Converters.Add(converter);
            return this;
        }

        /// <summary>
        /// Hands out the builder's own instance rather than a copy, so further builder calls change
        /// options already handed out.
        /// </summary>
        public static implicit operator JsonSerializerOptions(JsonSerializerOptionsBuilder builder) => builder.options;

        public JsonSerializerOptions AsSerializerOptions()
        {
            return options;
        }

        public JsonSerializerOptions ToSerializerOptions()
        {
            // The copy constructor gives an independent instance that later builder calls do not
            // touch.
            return new JsonSerializerOptions(options);
        }
    }
}
