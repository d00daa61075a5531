/*
 * Creates a step by reflection from the type "<assembly name>.Steps.<stepName>" in this assembly;
 * if the type is missing or construction throws, default(ReturnType) is returned instead.
 */
using evritra.mivenor.service.framework.services;
using System;
using System.Reflection;

namespace evritra.mivenor.service.framework.smartdevice
{
    public class StepHelper
    {
        public static ReturnType LoadNew<ReturnType>(string stepName)
        {
            ReturnType result = default(ReturnType);
            Assembly assembly = typeof(StepHelper).Assembly;
            Type type = assembly.GetType(string.Format("{0}.Steps.{1}", assembly.GetName().Name, stepName));
            try
            {
                result = (ReturnType)Activator.CreateInstance(type);
            }
            catch (Exception)
            {
            }
            return result;
        }
    }
}
