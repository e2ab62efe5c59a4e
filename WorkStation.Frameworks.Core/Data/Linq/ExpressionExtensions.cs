/*
 * Helpers for building predicate expression trees. They provide constant true and false seeds and
 * And and Or composition through ComposeExpressionTool, which keeps the result a single lambda
 * rather than one invoking the other. They also extract members from property selectors and map
 * expression node types to SQL operator text. A filter is typically started from a seed and then
 * extended with And or Or.
 */
using System;
using System.Linq.Expressions;
using System.Reflection;

namespace WorkStation.Frameworks.Core.Data.Linq
{
    public static class ExpressionExtensions
    {
        /// <summary>
        /// 创建一个恒为true的表达式
        /// </summary>
        public static Expression<Func<T, bool>> CreateTrueOriginalExpression<T>()
        {
            // The parameter v is never used by the constant body. It only fixes the lambda's
            // signature as Func<T, bool>.
            ParameterExpression parameter = Expression.Parameter(typeof(T), "v");
            return Expression.Lambda<Func<T, bool>>(Expression.Constant(true, typeof(bool)), new ParameterExpression[] { parameter });
        }

        /// <summary>
        /// 创建一个恒为false的表达式
        /// </summary>
        public static Expression<Func<T, bool>> CreateFalseOriginalExpression<T>()
        {
            ParameterExpression parameter = Expression.Parameter(typeof(T), "v");
            return Expression.Lambda<Func<T, bool>>(Expression.Constant(false, typeof(bool)), new ParameterExpression[] { parameter });
        }


        #region LambdaExpression联结

        /// <summary>
        /// 创建And查询
        /// </summary>
        public static Expression<Func<T, bool>> And<T>(this Expression<Func<T, bool>> left, Expression<Func<T, bool>> right)
        {
            // AndAlso short-circuits, and the right predicate's parameter is rebound to the
            // left's, so both bodies test the same object.
            var expTool = new ComposeExpressionTool(left, right, Expression.AndAlso);

            // The cast holds because the composed lambda has the left's single T parameter and a
            // bool body, so Expression.Lambda infers Func<T, bool>.
            return expTool.ComposeExpression() as Expression<Func<T, bool>>;
        }

        /// <summary>
        /// 创建Or查询
        /// </summary>
        public static Expression<Func<T, bool>> Or<T>(this Expression<Func<T, bool>> left, Expression<Func<T, bool>> right)
        {
            var expTool = new ComposeExpressionTool(left, right, Expression.OrElse);

            return expTool.ComposeExpression() as Expression<Func<T, bool>>;
        }

       
        #region 扩展

       
        /// <summary>
        /// 获取属性成员表达式
        /// </summary>
        public static MemberInfo GetMemberInfo<T, TProperty>(this Expression<Func<T, TProperty>> expression)
        {

            // Only a bare member access body passes, as in c => c.Id. A body such as c => c.Id +
            // 1, or a value type boxed by c => (object)c.Id (a Convert node), throws.
            if (expression.Body.NodeType != ExpressionType.MemberAccess)
            {
                throw new Exception("错误的表达式输入，请输入(criteria => criteria.Id)等属性成员表达式");
            }

            var member = expression.Body as MemberExpression;
            return member.Member;
        }

        /// <summary>
        /// 尝试获取属性成员表达式
        /// </summary>
        public static MemberInfo TryGetMemberInfo<T, TProperty>(this Expression<Func<T, TProperty>> expression)
        {
            // The check is the same as GetMemberInfo, but a non-member body returns null instead
            // of throwing.
            if (expression.Body.NodeType != ExpressionType.MemberAccess)
            {
                return null;
            }

            MemberExpression member = expression.Body as MemberExpression;
            return member.Member;
        }

        #endregion

        /// <summary>
        /// Only logical and comparison operators are mapped. Any other node type, such as Add,
        /// yields an empty string, which callers have to check for.
        /// </summary>
        public static string GetSQLFromExpressionType(ExpressionType type)
        {
            switch (type)
            {
                case ExpressionType.AndAlso:
                    return "AND";
                case ExpressionType.OrElse:
                    return "OR";
                case ExpressionType.Equal:
                    return "=";
                case ExpressionType.NotEqual:
                    return "<>";
                case ExpressionType.GreaterThan:
                    return ">";
                case ExpressionType.GreaterThanOrEqual:
                    return ">=";
                case ExpressionType.LessThan:
                    return "<";
                case ExpressionType.LessThanOrEqual:
                    return "<=";
                default:
                    return string.Empty;
            }

        }

        #endregion
    }
}
