/*
 * Combines specifications by wrapping calls. Each result is a new Specification whose expression
 * calls IsSatisfiedBy on the operands, rather than merging the trees the way
 * ExpressionExtensions.And does.
 */
using System;
using System.Linq.Expressions;

namespace WorkStation.Frameworks.Core.Data
{
    public static class SpecificationExtensions
    {
        public static ISpecification<T> And<T>(this ISpecification<T> left, Expression<Func<T, bool>> right)
        {
            ISpecification<T> rightSpec = new Specification<T>(right);
            // The lambda captures left and rightSpec, so evaluating it compiles both inner
            // expressions again. && skips rightSpec when left is not satisfied.
            return new Specification<T>((v) => left.IsSatisfiedBy(v) && rightSpec.IsSatisfiedBy(v));
        }

        public static ISpecification<T> Or<T>(this ISpecification<T> left, Expression<Func<T, bool>> right)
        {
            ISpecification<T> rightSpec = new Specification<T>(right);
            return new Specification<T>((v) => left.IsSatisfiedBy(v) || rightSpec.IsSatisfiedBy(v));
        }

        public static ISpecification<T> Not<T>(this ISpecification<T> spec)
        {
            // The result is satisfied exactly when spec is not, and it is re-evaluated through
            // spec on each call.
            return new Specification<T>((v) =>!spec.IsSatisfiedBy(v));
        }
    }
}
