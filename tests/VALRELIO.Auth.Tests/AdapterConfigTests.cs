/*
 * Checks that the adapter configuration is read back into an AdapterCfgInfo, and that a missing
 * file, a malformed file or no configured path makes initialization fail with the read-error code.
 * The failure cases each run in a new AppDomain, so each gets its own configuration file and its
 * own fresh static AdapterConfig state.
 */
using System;
using System.IO;
using VALRELIO.Auth.Core.Adapter;
using Xunit;

namespace VALRELIO.Auth.Tests
{
    public class AdapterConfigTests
    {
        [Fact]
        public void ConfigurationIsReadBack()
        {
            // The configuration loaded here holds exactly one adapter, and asking for an adapter
            // type that no entry has gives an empty result, not null.
            AdapterCfgInfo info = AdapterConfig.GetAdapterCfgInfo("EntityAdapter");
            Assert.Equal("VALRELIO.Auth.Core", info.AssembleName);
            Assert.Equal("VALRELIO.Auth.Core.dll", info.LibPath);
            Assert.Equal(new[] { SupportType.TreeViewFormatAble, SupportType.GridViewFormatAble, SupportType.MetaInfoAble }, info.SupportTypes);
            Assert.Equal("实体适配器", info.DisplayName);
            Assert.Equal("Entity adapter", info.alias["en-US"]);
            Assert.Same(info, AdapterConfig.GetAdapterCfgByType("EntityAdapter")["EntityAdapter"]);
            Assert.Empty(AdapterConfig.GetAdapterCfgByType("Other"));
            Assert.Single(AdapterConfig.AdapterConfigInfos);
        }

        [Theory]
        [InlineData("missing.xml", null)]
        [InlineData("bad.xml", "<configuration><AdapterSettings>")]
        [InlineData(null, null)]
        public void MissingPathOrBadFileIsAReadError(string adapterConfigPath, string content)
        {
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            if (content != null)
            {
                File.WriteAllText(Path.Combine(folder, adapterConfigPath), content);
            }
            // The ternary keeps Path.Combine from getting a null path, which would throw; with no
            // path, appSettings stays empty.
            string setting = adapterConfigPath == null ? "" : "<add key='AdapterConfigPath' value='" + Path.Combine(folder, adapterConfigPath) + "' />";
            string config = Path.Combine(folder, "app.config");
            File.WriteAllText(config, "<configuration><appSettings>" + setting + "</appSettings></configuration>");

            // The new domain reads this file as its configuration while loading assemblies from
            // the test's base directory, so AdapterConfig's statics start uninitialized there.
            AppDomain domain = AppDomain.CreateDomain("config", null, new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory, ConfigurationFile = config });
            try
            {
                domain.DoCallBack(InitConfig);
                Assert.Contains("000005$ADAPTER_CFG_READ_ERROR", (string)domain.GetData("error"));
            }
            finally
            {
                AppDomain.Unload(domain);
                Directory.Delete(folder, true);
            }
        }

        /// <summary>
        /// Static, so the delegate carries no test instance across domains; only the inner
        /// exception's message goes back, through the domain data slot that the test reads.
        /// </summary>
        private static void InitConfig()
        {
            try
            {
                AdapterConfig.Init();
            }
            catch (TypeInitializationException e)
            {
                AppDomain.CurrentDomain.SetData("error", e.InnerException.Message);
            }
        }
    }
}
