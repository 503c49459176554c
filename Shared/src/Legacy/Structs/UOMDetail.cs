/*
 * Mutable struct of public fields; assignment copies it, so edits to a copy leave the original
 * unchanged.
 */
namespace Shared.Legacy.Structs
{
    public struct  UOMDetail
    {
        public int index;
        public string Description;
        public int RetailCount;
        public bool Exists;
        public bool Allowed;
    }
}
