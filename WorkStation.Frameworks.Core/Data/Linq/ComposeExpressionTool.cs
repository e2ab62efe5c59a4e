/*
 * Joins two lambda expressions into one lambda whose body applies an operator to both bodies and
 * whose parameters are the left lambda's. ComposeExpression visits the right lambda, and
 * VisitParameter swaps each right parameter for the left parameter at the same position, so the
 * result refers to a single set of parameters. ComposeExpression overwrites _right with the
 * rewritten lambda.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;


namespace WorkStation.Frameworks.Core.Data.Linq
{
    public class ComposeExpressionTool : ExpressionVisitor
    {
        /// <summary>
        /// These are the left lambda's parameters and the only ones the composed lambda exposes.
        /// </summary>
        private List<ParameterExpression> _parameters;
        private LambdaExpression _left;
        private LambdaExpression _right;
        private Func<Expression, Expression, Expression> _operatorFunction;

        public ComposeExpressionTool(LambdaExpression left, LambdaExpression right, Func<Expression, Expression, Expression> operatorFunction)
        {
            _left = left;
            _right = right;
            _operatorFunction = operatorFunction;

            _parameters = new List<ParameterExpression>();
            _parameters.AddRange(_left.Parameters.ToList());
        }

        protected override Expression VisitParameter(ParameterExpression node)
        {
            foreach (var item in _parameters)
            {
                // A left parameter met during the visit is returned unchanged.
                if (object.ReferenceEquals(item, node))
                {
                    return item;
                }
            }

            // A parameter of the right lambda becomes the left parameter at the same position.
            int index = _right.Parameters.IndexOf(node);
            return index >= 0 ? _parameters[index] : base.VisitParameter(node);
        }

        public LambdaExpression ComposeExpression()
        {
            _right = this.Visit(_right) as LambdaExpression;
            
            // With Expression.AndAlso, v => v.A > 1 and x => x.B give v => v.A > 1 && v.B.
            return Expression.Lambda(_operatorFunction(_left.Body, _right.Body), _left.Parameters);
        }
    }
}
