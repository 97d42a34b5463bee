/*
 * Supplies Ninject factory methods with an IQueryBuilder from Sitefinity's ObjectFactory. It
 * ignores the resolver, the called method and its arguments, so each factory call goes straight to
 * ObjectFactory.Resolve.
 */
using Ninject.Extensions.Factory;
using System.Reflection;
using Telerik.Sitefinity.Abstractions;
using Telerik.Sitefinity.Services.Search;

namespace Zalrivel.Sitefinity.Utils.Search
{
    public class QueryBuilderFactoryInstanceProvider : IInstanceProvider
    {
        #region IInstanceProvider Implementation

        public object GetInstance(Ninject.Extensions.Factory.Factory.IInstanceResolver instanceResolver, MethodInfo methodInfo, object[] arguments)
        {
            return ObjectFactory.Resolve<IQueryBuilder>();
        }

        #endregion
    }
}
