using System;
using System.IO;
using sybeTec_Classes;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace sybeTec.Tests
{
    public class SettingsTests
    {
        [Fact]
        public void SavedSettingsLoadBackJoinedToTheirInfoBases()
        {
            string dir = TestDir.Create();
            var Params = clsStat.InitBotParams(dir);
            var ib = new cInfoBase { Name = "Логи", IBType = eIBTypes.logdb, LocalPath = dir };
            var rep = new cRep { Name = "Остатки", InfoBaseUID = ib.UID };
            var req = new cReq { Name = "Ошибки", InfoBaseUID = ib.UID };
            req.ProcParams.ResultArgs[0] = "последняя";
            Params.Token = "1:x";
            Params.InfoBasesCol.Add(ib);
            Params.ReportsCol.Add(rep);
            Params.RequestsCol.Add(req);

            // как сохраняет galviTor (wMain.btnSave_Click)
            clsStat.PrepareToSaveParams(Params);
            clsStat.Serialize(Params, Path.Combine(dir, clsStat.ParamsFileName));

            var Loaded = clsStat.InitBotParams(dir);
            Assert.Equal("1:x", Loaded.Token);
            Assert.Equal(ib.UID, Loaded.ReportsCol[0].InfoBase.UID);
            Assert.Equal(ib.UID, Loaded.RequestsCol[0].InfoBase.UID);
            Assert.Equal("последняя", Loaded.RequestsCol[0].ProcParams.ResultArgs[0]);
            Assert.Equal(req.ProcParams.ProcDate, Loaded.RequestsCol[0].ProcParams.ProcDate);
        }

        [Fact]
        public void MissingSettingsGiveEmptyCollections()
        {
            var Params = clsStat.InitBotParams(TestDir.Create());
            Assert.Empty(Params.ReportsCol);
            Assert.Empty(Params.RequestsCol);
            Assert.Empty(Params.UsersCol);
            Assert.Empty(Params.InfoBasesCol);
            Assert.Empty(Params.TasksCol);
            Assert.Equal(3, Params.CountButtonsInRow);
            Assert.Null(Params.Lic);
        }

        [Theory]
        [InlineData("")]
        [InlineData("не ключ")]
        [InlineData("AAECAwQFBgcICQoLDA0ODw==")]
        public void KeyToLicRefusesAKeyNotIssued(string key)
        {
            Assert.Null(clsStat.KeyToLic(key));
        }
    }

    static class TestDir
    {
        /// <summary>Новая папка настроек, с разделителем в конце, как ее ждет код</summary>
        public static string Create()
        {
            string dir = Path.Combine(Path.GetTempPath(), "sybeTec_" + Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;
            Directory.CreateDirectory(dir);
            return dir;
        }
    }
}
