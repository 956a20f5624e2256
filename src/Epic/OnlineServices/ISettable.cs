/*
 * Declares a single Set method whose argument is typed only as object.
 */
namespace Epic.OnlineServices
{
    public interface ISettable
    {
        void Set(object other);
    }
}
