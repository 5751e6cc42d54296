/*
 * Declares one member that returns a double for an integer index.
 */
namespace Rendario.LinearAlgebra
{
    public interface IFunctor
    {
        double getEstimatedValue(int index);
    }
}
