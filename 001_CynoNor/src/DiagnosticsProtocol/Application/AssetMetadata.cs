/*
 * Describes one asset identified by its URI, with optional relative path, assembly, asset type,
 * content type and length.
 */
namespace CynoNor.DiagnosticsProtocol.Application
{
    internal record AssetMetadata(string AssetUri)
    {
        public string? RelativePath { get; init; }

        public string? Assembly { get; init; }

        public string? AssetType { get; init; }

        public string? ContentType { get; init; }

        public long? Length { get; init; }
    }
}
