/*
 * Process-wide registry mapping a type key to one service object, through which runners, masters,
 * worker services and controllers share state. Keys are the type argument given when adding, not
 * the object's runtime type, so a service must be read back under that same type. Adding under an
 * existing key replaces the old object. An unregistered key yields null, which the generic getter
 * passes through for reference types.
 */
using Keysight.TestingLab.API.Services;
using System;
using System.Collections.Generic;

namespace Keysight.TestingLab.API
{
    public class TestingLabServiceContext : ITestingLabServiceContext
    {
        private readonly Dictionary<Type, object> _serviceMap = new Dictionary<Type, object>();
        public static TestingLabServiceContext Instance
        {
            get
            {
                if (testingLabServiceContext == null)
                {
                    testingLabServiceContext = new TestingLabServiceContext();
                }
                return testingLabServiceContext;
            }
        }
        private static TestingLabServiceContext testingLabServiceContext;

        public object GetService(Type serviceType)
        {
            if (_serviceMap.ContainsKey(serviceType))
            {
                return _serviceMap[serviceType];
            }
            return null;
        }

        public void Clear()
        {
            _serviceMap.Clear();
        }

        public T GetService<T>()
        {
            return (T)GetService(typeof(T));
        }

        public void AddService(Type type, object instance)
        {
            _serviceMap[type] = instance;
        }

        public bool RemoveService(Type type)
        {
            return _serviceMap.Remove(type);
        }

        public bool RemoveService<T>()
        {
            return RemoveService(typeof(T));
        }

        public void AddService<T>(T instance)
        {
            _serviceMap[typeof(T)] = instance;
        }
    }
}
