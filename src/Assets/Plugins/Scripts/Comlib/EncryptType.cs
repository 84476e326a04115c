/*
 * Names the two directions a transform can take: decode as 0 and encode as 1.
 */
namespace Assets.Plugins.Scripts.Comlib {
    public enum EncryptType {
        Decode = 0,
        Encode = 1,
    }
}
