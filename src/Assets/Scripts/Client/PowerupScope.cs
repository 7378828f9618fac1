/*
 * An enum with no members; only its type name exists here.
 */
namespace Assets.Scripts.Client {
    public enum PowerupScope {
    }
}
