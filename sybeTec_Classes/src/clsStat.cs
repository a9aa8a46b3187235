/*
 * Loads and prepares the bot's settings, checks a license key against the current machine, and
 * runs reports and queries against 1C information bases over COM or against the SQLite event log
 * file of a base. InitBotParams restores the settings object from a binary file, replaces empty
 * collections, decodes the license with a key derived from a hardware hash, then calls
 * PrepareParams to link reports, requests and tasks to their objects and restore each one's saved
 * run state from the ProcParams folder. PrepareToSaveParams writes request run state back there.
 * CreateRep and ProcessRequestTo1CD both connect through GetComConnection, which reports failure
 * as a string rather than an exception.
 */
using System;
using System.Data.SQLite;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Management;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Cryptography;
using System.Text;

#pragma warning disable RCS1046 // Имена асинхронных методов должны заканчиваться суффиксом Async
#pragma warning disable RCS1224 // Сделать метод расширения.
namespace sybeTec_Classes
{

    public static class clsStat
    {
        /// <summary>
        /// Name of the settings file, looked up in the folder passed to InitBotParams.
        /// </summary>
        public const string ParamsFileName = "BotParams.cfg";
        #region Лицензии
        /// <summary>
        /// Reverses the packing of a license key: Base64 text is decoded, decrypted with a key
        /// built from this machine's hardware hash, inflated, then binary-deserialized. Any failure
        /// on the way, including a null or malformed key or one that does not decrypt under this
        /// machine's hash, is swallowed and yields null, so callers must treat null as no valid
        /// license.
        /// </summary>
        public static lic.cLic KeyToLic(string pStrKey)
        {
            cRijndaelManaged Rij = new cRijndaelManaged(clsStat.GetHWID(), "<LICENSE_KEY_PASSWORD>");
            try
            {
                byte[] bytecode = System.Convert.FromBase64String(pStrKey);
                // The order mirrors how the key was packed: decrypt, then decompress, then
                // deserialize; the type test below rejects any object that is not a license.
                var Obj = DeSerialize2(Decompress(Rij.Decrypt(bytecode)));
                if (Obj is lic.cLic lic)
                    return lic;
            }
            catch { }
            return null;
        }

        #endregion
        //---------------------------------------------------------------------------------
        #region Параметры

        /// <summary>
        /// Инициализация параметров из файла
        /// </summary>
        public static cBotParams InitBotParams(string pParamsPath = "")
        {
            // The folder is later joined to "ProcParams" by plain string concatenation, so it must
            // end with a directory separator: "C:\Bot\" gives "C:\Bot\ProcParams", while "C:\Bot"
            // would give "C:\BotProcParams". The base directory normally ends with one.
            if (pParamsPath == "")
                pParamsPath = AppDomain.CurrentDomain.BaseDirectory;

            cBotParams BotParams = null;
            var ParamsFileFullPath = Path.Combine(pParamsPath, clsStat.ParamsFileName);
            // Created up front so that PrepareToSaveParams can write run-state files there; the
            // call does nothing if the folder exists.
            Directory.CreateDirectory($"{pParamsPath}ProcParams");
            try
            {
                // A missing or unreadable file throws here; the error is logged to the log file
                // and the code falls through to defaults below.
                BotParams = (cBotParams)DeSerialize(ParamsFileFullPath);
            }
            catch (Exception)
            {
                clsStat.AddLog("Ошибка восстановления настроек! " + ParamsFileFullPath, true);
            }
            if (BotParams == null)
            {
                BotParams = new cBotParams();
                BotParams.CountButtonsInRow = 3;
            }
            BotParams.ParamsPath = pParamsPath;
            // The license is recomputed from the stored key on every load; it becomes null when
            // the key is absent or does not fit this machine.
            BotParams.Lic = KeyToLic(BotParams.Key);
            // Clamps the row width to at least 1, so a stored value of 0 or less becomes 1.
            BotParams.CountButtonsInRow = Math.Max(BotParams.CountButtonsInRow, 1);
            // Any collection still null is replaced with an empty one, so PrepareParams and later
            // callers can iterate them without null checks.
            if(BotParams.ReportsCol == null)
                BotParams.ReportsCol = new System.Collections.ObjectModel.ObservableCollection<cRep>();
            if (BotParams.UsersCol == null)
                BotParams.UsersCol = new System.Collections.ObjectModel.ObservableCollection<cTUser>();
            if (BotParams.InfoBasesCol == null)
                BotParams.InfoBasesCol = new System.Collections.ObjectModel.ObservableCollection<cInfoBase>();
            if (BotParams.RequestsCol == null)
                BotParams.RequestsCol = new System.Collections.ObjectModel.ObservableCollection<cReq>();
            if(BotParams.TasksCol == null)
                BotParams.TasksCol = new System.Collections.ObjectModel.ObservableCollection<cTask>();
            if(BotParams.UserInfo == null)
                BotParams.UserInfo = new lic.cUserInfo();
            
            // Must run after the collections above are non-null, since it iterates every one of
            // them.
            PrepareParams(BotParams);

            return BotParams;
        }
        /// <summary>
        /// Turns stored UID references into object references and restores per-item run state. A
        /// lookup with no matching UID leaves the reference null; with duplicate UIDs the first
        /// match wins.
        /// </summary>
        public static void PrepareParams(cBotParams BotParams)
        {
            foreach (var Rep in BotParams.ReportsCol)
            {
                Rep.InfoBase = BotParams.InfoBasesCol.FirstOrDefault(ib => ib.UID == Rep.InfoBaseUID);
            }
            foreach (var Req in BotParams.RequestsCol)
            {
                Req.InfoBase = BotParams.InfoBasesCol.FirstOrDefault(ib => ib.UID == Req.InfoBaseUID);
                try
                {
                    // Run state lives in a file named after the request's UID; a missing file, bad
                    // data or an object of another type all land in the catch.
                    Req.ProcParams = (cReqParams)DeSerialize($"{BotParams.ParamsPath}ProcParams\\{Req.UID}");
                }
                catch
                {
                    // Default state: a fixed early last-run date and ten result slots, so the
                    // first query run sees an early date and ten empty пр parameters. Ten matches
                    // the size of the Args arrays the query methods return.
                    Req.ProcParams = new cReqParams()
                    {
                        ResultArgs = new object[10],
                        ProcDate = DateTime.Parse("2000-01-01")
                    };
                    // Each slot gets DBNull.Value in place of the null the new array starts with.
                    for (int i = 0; i < 10; i++)
                        Req.ProcParams.ResultArgs[i] = System.DBNull.Value;
                }
            }
            foreach (var Task in BotParams.TasksCol)
            {
                // Only reports and requests are resolved; for any other action type ActionObject
                // is left as it was.
                switch (Task.ActionType)
                {
                    case eTaskActionType.ProcReport:
                        Task.ActionObject = BotParams.ReportsCol.FirstOrDefault(r => r.UID == Task.ActionUID);
                        break;
                    case eTaskActionType.ProcRequest:
                        Task.ActionObject = BotParams.RequestsCol.FirstOrDefault(r => r.UID == Task.ActionUID);
                        break;
                }
                try
                {
                    // Tasks keep their own run-state file, keyed by the task's UID, with the same
                    // fallback on failure.
                    Task.ProcParams = (cReqParams)DeSerialize($"{BotParams.ParamsPath}ProcParams\\{Task.UID}");
                }
                catch
                {
                    Task.ProcParams = new cReqParams()
                    {
                        ResultArgs = new object[10],
                        ProcDate = DateTime.Parse("2000-01-01")
                    };
                    for (int i = 0; i < 10; i++)
                        Task.ProcParams.ResultArgs[i] = System.DBNull.Value;
                }
            }
        }
        /// <summary>
        /// Writes only each request's run state, one file per request UID, overwriting earlier
        /// files; task state is not written here. The ProcParams folder must already exist, which
        /// InitBotParams ensures.
        /// </summary>
        public static void PrepareToSaveParams(cBotParams BotParams)
        {
            foreach (var Req in BotParams.RequestsCol)
            {
                Serialize(Req.ProcParams, $"{BotParams.ParamsPath}ProcParams\\{Req.UID}");
            }
        }
        #endregion
        //---------------------------------------------------------------------------------
        #region Функции
        public static void Serialize(object obj, string filename)
        {
            var bf = new BinaryFormatter();
            // File.Create truncates an existing file, so the previous contents are replaced.
            using (FileStream fs = File.Create(filename))
            {
                bf.Serialize(fs, obj);
            }
        }
        /// <summary>
        /// Unlike DeSerialize2, a missing file or bad data throws to the caller, which is why every
        /// caller wraps it in try/catch.
        /// </summary>
        public static object DeSerialize(string filename)
        {
            BinaryFormatter bf = new BinaryFormatter();
            using (FileStream fs = File.OpenRead(filename))
            {
                return bf.Deserialize(fs);
            }
        }
        /// <summary>
        /// In-memory counterpart of Serialize; a null object gives a null array instead of
        /// throwing.
        /// </summary>
        public static byte[] Serialize2(object obj)
        {
            if (obj is null)
                return null;
            var bf = new BinaryFormatter();
            using (var ms = new MemoryStream())
            {
                bf.Serialize(ms, obj);

                return ms.ToArray();
            }
        }
        /// <summary>
        /// Deserialization errors return null; a null array would still throw from the MemoryStream
        /// constructor, which sits outside the try.
        /// </summary>
        public static object DeSerialize2(byte[] bytes)
        {
            object obj = null; //параметры
            BinaryFormatter bf = new BinaryFormatter();
            using (var memStream = new MemoryStream(bytes))
            {
                try
                {
                    obj = bf.Deserialize(memStream);
                }
                catch { return null; }
            }

            return obj;
        }
        /// <summary>
        /// Always echoes to the console; with pWriteInFile the line is also appended to
        /// sybeTec_Log.txt in the base directory, which is created if missing.
        /// </summary>
        public static void AddLog(string pLog, bool pWriteInFile = false)
        {
            Console.WriteLine(pLog);
            if (pWriteInFile)
            {
                File.AppendAllText($@"{AppDomain.CurrentDomain.BaseDirectory}sybeTec_Log.txt", $"{pLog}{Environment.NewLine}");
            }
        }
        /// <summary>
        /// Builds a 16-byte MD5 hash of the processor ID, the baseboard serial number and a "V"
        /// marker added when the app domain name contains "Viewer", so a viewer process and the
        /// main process on the same machine derive different keys. When several processors or
        /// boards are reported, the last one's value is used.
        /// </summary>
        public static byte[] GetHWID()
        {
            var search = new ManagementObjectSearcher("Select * From Win32_processor");
            var information = search.Get();
            string processorId = "";
            foreach (ManagementObject obj in information)
            {
                processorId = obj["ProcessorID"].ToString();
            }
            var search2 = new ManagementObjectSearcher("SELECT * FROM Win32_BaseBoard");
            var information2 = search2.Get();
            string motherBoardId = "";
            foreach (ManagementObject obj in information2)
            {
                motherBoardId = (string)obj["SerialNumber"];
            }
            var ConsoleMode = string.Empty;
            if (AppDomain.CurrentDomain.FriendlyName.Contains("Viewer"))
            {
                ConsoleMode = "V";
            }
            // For example, IDs "ABC" and "123" in a viewer process give the string "ABC123V"
            // before hashing.
            var data_fu = processorId + motherBoardId + ConsoleMode;
            

            byte[] data = Encoding.UTF8.GetBytes(data_fu);
            MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
            return md5.ComputeHash(data);
        }
        /// <summary>
        /// Produces raw Deflate data with no header. ToArray is read only after the DeflateStream
        /// is disposed, because disposal flushes the final compressed block; reading earlier would
        /// give truncated data.
        /// </summary>
        public static byte[] Compress(byte[] data)
        {
            var output = new MemoryStream();
            using (var dstream = new DeflateStream(output, System.IO.Compression.CompressionLevel.Optimal))
            {
                dstream.Write(data, 0, data.Length);
            }
            return output.ToArray();
        }
        /// <summary>
        /// Counterpart of Compress; data that is not valid Deflate throws, which KeyToLic catches.
        /// </summary>
        public static byte[] Decompress(byte[] data)
        {
            var input = new MemoryStream(data);
            var output = new MemoryStream();
            using (var dstream = new DeflateStream(input, CompressionMode.Decompress))
            {
                dstream.CopyTo(output);
            }
            return output.ToArray();
        }
        /// <summary>
        /// Returns either a connected 1C COM object or an error message string; callers tell them
        /// apart with an is-string test. AddInName is first tried as a .NET type name, then as a
        /// COM ProgID; an unknown name ends in the catch.
        /// </summary>
        public static object GetComConnection(cInfoBase pInfoBase)
        {
            dynamic Com1CEnter;

            try
            {
                Com1CEnter = Activator.CreateInstance(Type.GetType(pInfoBase.AddInName) ?? Type.GetTypeFromProgID(pInfoBase.AddInName));
            }
            catch
            {
                return "Ошибка создания компоненты!";
            }
            // Pool and connection limits are set on the connector before Connect is called.
            Com1CEnter.PoolCapacity = 10;
            Com1CEnter.PoolTimeout = 60;
            Com1CEnter.MaxConnections = 2;
            string ConnectingString;
            // Server bases are addressed by server and base name, file bases by local folder; both
            // pass the user name and password in quotes.
            if (pInfoBase.IBType == eIBTypes.server)
            {
                ConnectingString = $"Srvr={pInfoBase.SrvName};Ref={pInfoBase.IBName};Usr='{pInfoBase.UserName}';pwd='{pInfoBase.Pwd}';";
            }
            else
            {
                ConnectingString = $"File='{pInfoBase.LocalPath}';Usr='{pInfoBase.UserName}';pwd='{pInfoBase.Pwd}';";
            }
            dynamic V83Com = null;
            try
            {
                V83Com = Com1CEnter.Connect(ConnectingString);
            }
            catch
            {
                return "Ошибка подключения к информационной базе!";
            }
            return V83Com;
        }
        /// <summary>
        /// Builds a report through the 1C data composition system and writes it to the temp folder.
        /// Returns true when ErrorText stays empty; any exception becomes ErrorText, and the file
        /// names may already be set if the failure happens after they are built.
        /// </summary>
        public static bool CreateRep(out string RepFileName, out string RepFileName2, out string resultfile, cRep rep, string[] CommParams, cTUser TUser, int RepIndex, out string ErrorText, cBotParams BotParams)
        {
            ErrorText = "";
            RepFileName = string.Empty;
            RepFileName2 = string.Empty;
            resultfile = string.Empty;
            dynamic V83Com = GetComConnection(rep.InfoBase);
            if(V83Com is string)
                ErrorText = V83Com;
            else
            {
                try
                {

                    dynamic Report;
                    // A name ending in ".erf" is loaded as an external report from the
                    // ExternalReps folder under the settings path; any other name is created as a
                    // report object of the configuration.
                    if (rep.NameConf.EndsWith(".erf", StringComparison.Ordinal))
                    {
                        var ReportFileName = Path.Combine(BotParams.ParamsPath, "ExternalReps", rep.NameConf);
                        Report = V83Com.ExternalReports.Create(ReportFileName, false);
                    }
                    else
                        Report = V83Com.NewObject("ОтчетОбъект." + rep.NameConf);

                    dynamic SKDScheme = Report.GetTemplate(rep.SKDName);
                    dynamic Settings;
                    // Settings come from the report's own composer unless a settings file is
                    // named; then they are read through the XDTO serializer from the RepSettings
                    // folder.
                    if (rep.SKDSettingsFileName == null || rep.SKDSettingsFileName == string.Empty)
                        Settings = Report.SettingsComposer.settings;
                    else
                    {
                        var Xsr = V83Com.NewObject("ЧтениеXML");
                        var Сериализатор = V83Com.NewObject("СериализаторXDTO", V83Com.ФабрикаXDTO);
                        string SettingsFileName = Path.Combine(BotParams.ParamsPath, "RepSettings", rep.SKDSettingsFileName);
                        Xsr.ОткрытьФайл(SettingsFileName);
                        Settings = Сериализатор.ПрочитатьXML(Xsr);
                    }

                    switch (rep.ReportType)
                    {
                        case eReportTypes.Date:
                            // CommParams[3] holds the date as yyyyMMdd or yyyyMMddHHmmss; an
                            // eight-character value gets "235959" appended, so the report covers
                            // the whole day. A value that does not parse throws and becomes
                            // ErrorText.
                            var ReportDate = DateTime.ParseExact(CommParams[3] + (CommParams[3].Length > 8 ? "" : "235959"), "yyyyMMddHHmmss", null);
                            dynamic ДатаПараметр = Settings.ПараметрыДанных.НайтиЗначениеПараметра(V83Com.NewObject("ПараметрКомпоновкиДанных", rep.ParameterNameDate));
                            ДатаПараметр.Значение = ReportDate;
                            ДатаПараметр.Использование = true;
                            break;
                        case eReportTypes.Period:
                            // For a period, CommParams[2] is the start date, taken at midnight,
                            // and CommParams[3] the end, extended to the end of the day as for
                            // single dates.
                            var ReportDateBegin = DateTime.ParseExact(CommParams[2], "yyyyMMdd", null);
                            dynamic ДатаПараметр1 = Settings.ПараметрыДанных.НайтиЗначениеПараметра(V83Com.NewObject("ПараметрКомпоновкиДанных", rep.ParameterNamePeriod1));
                            ДатаПараметр1.Значение = ReportDateBegin;
                            ДатаПараметр1.Использование = true;
                            var ReportDateEnd = DateTime.ParseExact(CommParams[3] + (CommParams[3].Length > 8 ? "" : "235959"), "yyyyMMddHHmmss", null);
                            dynamic ДатаПараметр2 = Settings.ПараметрыДанных.НайтиЗначениеПараметра(V83Com.NewObject("ПараметрКомпоновкиДанных", rep.ParameterNamePeriod2));
                            ДатаПараметр2.Значение = ReportDateEnd;
                            ДатаПараметр2.Использование = true;
                            break;
                    }



                    // Standard composition pipeline: the layout composer combines scheme and
                    // settings, the processor runs the layout, and the output processor writes the
                    // result into a spreadsheet document.
                    dynamic КомпоновщикМакета = V83Com.NewObject("КомпоновщикМакетаКомпоновкиДанных");
                    dynamic МакетКомпоновки = КомпоновщикМакета.Выполнить(SKDScheme, Settings);
                    dynamic ПроцессорКомпоновки = V83Com.NewObject("ПроцессорКомпоновкиДанных");
                    ПроцессорКомпоновки.Инициализировать(МакетКомпоновки);

                    var TabDoc = V83Com.NewObject("ТабличныйДокумент");
                    dynamic ПроцессорВывода = V83Com.NewObject("ПроцессорВыводаРезультатаКомпоновкиДанныхВТабличныйДокумент");
                    ПроцессорВывода.УстановитьДокумент(TabDoc);
                    ПроцессорВывода.Вывести(ПроцессорКомпоновки);

                    dynamic ТипФайла;
                    string RepType;
                    // Without a user the report is XLSX; otherwise the user's chosen format, with
                    // any unlisted value also falling back to XLSX.
                    if(TUser == null)
                    {
                        ТипФайла = V83Com.SpreadsheetDocumentFileType.XLSX;
                        RepType = "xlsx";
                    }
                    else
                        switch (TUser.ReportOutputType)
                        {
                            case eReportOutputTypes.HTML5:
                                ТипФайла = V83Com.SpreadsheetDocumentFileType.HTML5;
                                RepType = "htm";
                                break;
                            case eReportOutputTypes.PDF:
                                ТипФайла = V83Com.SpreadsheetDocumentFileType.PDF;
                                RepType = "pdf";
                                break;
                            case eReportOutputTypes.TXT:
                                ТипФайла = V83Com.SpreadsheetDocumentFileType.TXT;
                                RepType = "txt";
                                break;
                            default:
                                ТипФайла = V83Com.SpreadsheetDocumentFileType.XLSX;
                                RepType = "xlsx";
                                break;
                        }

                    // A random suffix from 1000 to 9998 keeps file names apart; the seed is the
                    // current millisecond, so two calls in the same millisecond get the same
                    // number.
                    int num = new System.Random(DateTime.Now.Millisecond).Next(1000, 9999);

                    // With report name "Sales", index 2 and suffix 4321 as XLSX, this gives
                    // "Sales_4321.xlsx" and "Report2_4321.xlsx"; only the first name is written to
                    // disk.
                    RepFileName = $"{rep.Name}_{num}.{RepType}";
                    RepFileName2 = $"Report{RepIndex}_{num}.{RepType}";
                    resultfile = Path.GetTempPath() + RepFileName;
                    TabDoc.Записать(resultfile, ТипФайла);

                    // When enabled, each report is recorded in the 1C event log; an empty user
                    // object stands in when no user was passed.
                    if(BotParams.LogReportsProc)
                    {
                        if (TUser == null)
                            TUser = new cTUser();
                        V83Com.WriteLogEvent("sybeTec", V83Com.EventLogLevel.Information
                            , null, null, $"Отчет \"{rep.Name}\", предоставлен {TUser.Name} ({TUser.id})");

                    }

                }
                catch(Exception ex)
                {
                    ErrorText = ex.Message;
                }
            }
            return ErrorText == string.Empty;
        }

        /// <summary>
        /// Runs the request's 1C query with parameters ТекущаяДата, ДатаПоследнегоВыполнения and
        /// пр0 to пр9 from saved run state, and copies the first row into Args. No rows sets
        /// EmptyResult; errors go to ErrorText and the result is false.
        /// </summary>
        public static bool ProcessRequestTo1CD(out object[] Args, cReq req, out string ErrorText, out bool EmptyResult)
        {
            ErrorText = "";
            Args = new object[10];
            EmptyResult = false;
            dynamic V83Com = GetComConnection(req.InfoBase);
            if (V83Com is string)
                ErrorText = V83Com;
            else
            {
                try
                {
                    dynamic Request = V83Com.NewObject("Запрос");
                    Request.Text = req.QueryText;
                    Request.SetParameter("ТекущаяДата", DateTime.Now);
                    Request.SetParameter("ДатаПоследнегоВыполнения", req.ProcParams.ProcDate);
                    for (int i = 0; i < req.ProcParams.ResultArgs.Length; i++)
                        Request.SetParameter($"пр{i}", req.ProcParams.ResultArgs[i]);
                    dynamic result = Request.Execute();
                    dynamic selection = result.Select();
                    if (selection.Next())
                    {
                        // At most ten columns are copied: a three-column result fills Args[0] to
                        // Args[2] and leaves the rest null, a twelve-column result keeps only the
                        // first ten.
                        int iUB = Math.Min(Args.Length, result.Columns.Count());
                        for (int i = 0; i < iUB; i++)
                        {
                            Args[i] = selection.Get(i);
                        }
                    }
                    else
                        EmptyResult = true;

                }
                catch (Exception ex)
                {
                    ErrorText = ex.Message;
                }
            }
            return ErrorText == string.Empty;
        }

        /// <summary>
        /// Runs the request's query as SQL against the 1cv8.lgd SQLite event log in the base's
        /// local folder, binding the same parameters as the 1C version but with an @ prefix, and
        /// copies the first row into Args.
        /// </summary>
        public static bool ProcessRequestToLGD(out object[] Args, cReq req, out string ErrorText, out bool EmptyResult)
        {
            ErrorText = "";
            Args = new object[10];
            EmptyResult = false;
            try
            {
                using (var connection = new SQLiteConnection($"Data Source='{Path.Combine(req.InfoBase.LocalPath, "1cv8.lgd")}';BigInt=1;Journal Mode=WAL;"))
                {
                    connection.Open();

                    using SQLiteCommand command = new SQLiteCommand(req.QueryText, connection);
                    command.Parameters.AddWithValue("@ТекущаяДата", DateTime.Now);
                    command.Parameters.AddWithValue("@ДатаПоследнегоВыполнения", req.ProcParams.ProcDate);
                    for (int i = 0; i < req.ProcParams.ResultArgs.Length; i++)
                        command.Parameters.AddWithValue("@пр" + i.ToString(), req.ProcParams.ResultArgs[i]);

                    using SQLiteDataReader reader = command.ExecuteReader();
                    if (reader.Read())
                    {
                        // A nonzero EmtyResultMarker is a 1-based column number: marker 2 checks
                        // reader[1], and DBNull there marks the result empty even though a row
                        // exists. Args is still filled either way.
                        if (req.EmtyResultMarker != 0)
                            EmptyResult = reader[(byte)req.EmtyResultMarker - 1] is System.DBNull;
                        int iUB = Math.Min(Args.Length, reader.FieldCount);


                        for (int i = 0; i < iUB; i++)
                        {
                            Args[i] = reader[i];
                        }
                    }
                    else
                        EmptyResult = true;

                    connection.Close();
                }



            }
            catch (Exception ex)
            {
                ErrorText = ex.Message;
            }
            return ErrorText == string.Empty;
        }
        #endregion
    }
}
