/*
 * Ninject factory instance provider that chooses the text sender when it is resolved. It reads an
 * assembly-qualified type name from app settings, loads that type and resolves it from the
 * container without constructor arguments, ignoring the factory method's arguments.
 */
using System;
using System.Reflection;
using Zalrivel.Sitefinity.Utils.Settings.Interfaces;
using Ninject.Extensions.Factory;
using Ninject.Extensions.Factory.Factory;
using Ninject.Parameters;

namespace Zalrivel.Sitefinity.Utils.SMS
{
    public class TextSenderInstanceProvider : IInstanceProvider
    {
        public object GetInstance(IInstanceResolver instanceResolver, MethodInfo methodInfo, object[] arguments)
        {
            IUtilsAppSettings appSettings = (IUtilsAppSettings)instanceResolver.Get(typeof(IUtilsAppSettings), null, null, new IConstructorArgument[0], true);
            Type type = Type.GetType(appSettings.SMSProviderClassPath);

            return instanceResolver.Get(type, null, null, new IConstructorArgument[0], true);
        }
    }
}
