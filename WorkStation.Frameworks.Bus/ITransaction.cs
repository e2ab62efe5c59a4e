/*
 * Declares a transaction whose only operation is Commit.
 */
namespace WorkStation.Frameworks.Bus
{
    public interface ITransaction
    {
        void Commit();
    }
}
