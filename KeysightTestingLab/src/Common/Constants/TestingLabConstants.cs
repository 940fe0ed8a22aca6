/*
 * Shared name strings built from two base tokens at type initialisation. For example,
 * TestingLab_ResourceManager is "TESTINGLAB-ResourceManager", TestingLab_NodeManager is
 * "TESTINGLAB-NODEMANAGER" and TestingLab_Data is "TESTINGLAB-YARN-DATA".
 */
namespace Keysight.TestingLab.Common.Constants
{
    public class TestingLabConstants
    {
        public TestingLabConstants()
        {
        }
        public static readonly string TestingLab = "TESTINGLAB";
        public static readonly string Yarn = "YARN";

        /// <summary>
        /// application type
        /// </summary>
        public static readonly string TestingLab_ResourceManager = $"{TestingLab}-ResourceManager";

        /// <summary>
        /// application type
        /// </summary>
        public static readonly string TestingLab_NodeManager = $"{TestingLab}-NODEMANAGER";

        public static readonly string TestingLab_Data = TestingLab + "-" + Yarn + "-" + "DATA";
    }
}
