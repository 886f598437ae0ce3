/*
 * Reads a device catalogue XML (firmware.xml in the firmware folder under the startup directory)
 * and checks a web repository for a newer firmware package. Every lookup first calls LoadXML,
 * which fills the shared static xmldoc from the file. If that fails, it first unpacks the local
 * firmware.zip and tries again, and failing that it parses the embedded resource. The lookup then
 * scans elements by tag name and reads attributes mostly by position. The update path is
 * CheckForNewFirmware, then GetPagePackageChecksum, then RespCallback on the async response, then
 * a user prompt, a download to a .tmp file, and Client_DownloadFileCompleted. The completion
 * handler verifies the MD5, replaces firmware.zip, unzips it and raises DownloadFinishEvent.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Net;
using System.Text;
using ICSharpCode.SharpZipLib.Zip;

namespace RalraLor
{
    static class DeviceXML
    {
        public delegate void DownloadFinishHandler();
        /// <summary>
        /// Base address for both the checksum page and the package download; file names are
        /// appended directly, so it must end with a slash.
        /// </summary>
        private static string siteAddress = "http://updates.example/firmware/"; // adres strony z repozytorium firmware
        private static string packageName = "firmware.zip";
        private static string checksumPage = "firmware-checksum.php";
        /// <summary>
        /// firmware.zip sits directly in the startup directory; UnZipFile extracts next to it, so
        /// archive entries under firmware/ land where xmlPath points.
        /// </summary>
        private static string packageFileFullName = Application.StartupPath + Path.DirectorySeparatorChar + packageName;
        /// <summary>
        /// Downloads go to this temporary name first and replace the package only after the MD5
        /// check passes.
        /// </summary>
        private static string packageFileFullNameTemp = packageFileFullName + ".tmp";
        private static string xmlPath = Application.StartupPath + Path.DirectorySeparatorChar + "firmware" + Path.DirectorySeparatorChar;
        private static string xmlFilePath = xmlPath + "firmware.xml";
        /// <summary>
        /// Catalogue text taken from the embedded resources, used when neither the file on disk nor
        /// the freshly unpacked package can be loaded.
        /// </summary>
        private static string xmlReplacement = Properties.Resources.Devices;

        /// <summary>
        /// Single document shared by all lookups; LoadXML replaces its content on every lookup
        /// call, so edits to the file on disk are picked up without restarting.
        /// </summary>
        private static XmlDocument xmldoc = new XmlDocument();
        /// <summary>
        /// Backing delegate for DownloadFinishEvent; it is invoked only after a downloaded package
        /// passed the MD5 check and unpacked successfully.
        /// </summary>
        private static DownloadFinishHandler downloadFinish;


        /// <summary>
        /// The add and remove accessors update the delegate without a lock. Each builds a new
        /// combined delegate from a snapshot and publishes it with Interlocked.CompareExchange. If
        /// another thread changed downloadFinish in between, the returned value differs from the
        /// snapshot and the loop retries with the newer value.
        /// </summary>
        public static event DownloadFinishHandler DownloadFinishEvent
        {
            add
            {
                DownloadFinishHandler startHandler, currentHandler, newHandler;
                startHandler = downloadFinish;
                do
                {
                    currentHandler = startHandler;
                    newHandler = (DownloadFinishHandler)Delegate.Combine(currentHandler, value);
                    startHandler = System.Threading.Interlocked.CompareExchange(ref downloadFinish, newHandler, currentHandler);
                } while (startHandler != currentHandler);
            }
            remove
            {
                DownloadFinishHandler startHandler, currentHandler, newHandler;
                startHandler = downloadFinish;
                do
                {
                    currentHandler = startHandler;
                    newHandler = (DownloadFinishHandler)Delegate.Remove(currentHandler, value);
                    startHandler = System.Threading.Interlocked.CompareExchange(ref downloadFinish, newHandler, currentHandler);
                } while (startHandler != currentHandler);
            }
        }

        /// <summary>
        /// Returns an empty string when the file is missing, so a missing package never matches a
        /// 32-character remote hash and always counts as outdated. Otherwise it returns 32
        /// lowercase hex characters (two per byte via x2). The comparison in RespCallback uses
        /// case-sensitive Equals, so the page must send lowercase hex to match.
        /// </summary>
        private static string GetMD5HashFromFile(string fileName)
        {
            if (!File.Exists(fileName))
                return "";

            FileStream file = new FileStream(fileName, System.IO.FileMode.Open);
            System.Security.Cryptography.MD5 md5 = new System.Security.Cryptography.MD5CryptoServiceProvider();
            byte[] retVal = md5.ComputeHash(file);
            file.Close();

            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < retVal.Length; i++)
            {
                sb.Append(retVal[i].ToString("x2"));
            }
            return sb.ToString();
        }

        /// <summary>
        /// Both paths are normalized with GetFullPath, so segments such as .. are resolved before
        /// the prefix test. A trailing separator is added to the root so that a sibling like
        /// firmware2 does not count as inside firmware. For example, base C:\app with entry
        /// ..\x.txt resolves to C:\x.txt, which fails the StartsWith test.
        /// </summary>
        private static bool IsInsideFolder(string baseFolder, string path)
        {
            string root = Path.GetFullPath(baseFolder);
            if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()))
                root += Path.DirectorySeparatorChar;
            string full = Path.GetFullPath(path);
            return full.StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Extracts every entry of the archive into the archive's own directory. Returns true when
        /// the file existed and no exception occurred. Returns false when the file is missing or
        /// anything throws; files written before the exception stay on disk. Entries that resolve
        /// outside the target folder are skipped and logged, without making the result false.
        /// </summary>
        private static bool UnZipFile(string InputPathOfZipFile)
        {
            bool rt = false;
            try
            {
                if (File.Exists(InputPathOfZipFile))
                {
                    rt = true;
                    string OutputPathOfFolder = Path.GetDirectoryName(InputPathOfZipFile);
                    using (ZipInputStream zipfiles = new ZipInputStream(File.OpenRead(InputPathOfZipFile)))
                    {
                        ZipEntry theEntry;
                        while ((theEntry = zipfiles.GetNextEntry()) != null)//解压文件到指定的目录
                        {
                            if (theEntry.IsFile)
                            {
                                if (theEntry.Name != "")
                                {
                                    // Entry names are joined with a backslash and may contain
                                    // subfolders; the containment check below decides whether the
                                    // entry is written at all.
                                    string fileName = OutputPathOfFolder + "\\" + theEntry.Name;

                                    if (!IsInsideFolder(OutputPathOfFolder, fileName))
                                    {
                                        Trace.Debug("Pominięto wpis archiwum spoza katalogu docelowego: " + theEntry.Name);
                                        continue;
                                    }

                                    // An existing file with the same name is removed first, so
                                    // extraction overwrites older catalogue and firmware files.
                                    if (File.Exists(fileName))
                                        File.Delete(fileName);

                                    using (FileStream streamWriter = File.Create(fileName))
                                    {
                                        int size = 2048;
                                        byte[] data = new byte[2048];
                                        while (true)
                                        {
                                            // ZipInputStream.Read returns bytes of the current
                                            // entry only and 0 at its end, which ends the copy
                                            // loop before GetNextEntry moves on.
                                            size = zipfiles.Read(data, 0, data.Length);
                                            if (size > 0)
                                                streamWriter.Write(data, 0, size);
                                            else
                                                break;
                                        }
                                        streamWriter.Close();
                                    }
                                }
                            }
                            else if (theEntry.IsDirectory)
                            {
                                // Directory entries are created only after the same containment
                                // check as files.
                                string path = OutputPathOfFolder + "\\" + theEntry.Name;
                                if (!IsInsideFolder(OutputPathOfFolder, path))
                                {
                                    Trace.Debug("Pominięto wpis archiwum spoza katalogu docelowego: " + theEntry.Name);
                                    continue;
                                }
                                if (!Directory.Exists(path))
                                    Directory.CreateDirectory(path);
                            }
                        }
                        zipfiles.Close();
                    }

                }
            }
            catch (Exception exp)
            {
                Trace.Debug("Błąd podczas rozpakowywania pliku archiwum: " + exp.Message);
                rt = false;
            }
            return rt;
        }

        /// <summary>
        /// Three tiers: load the file; on failure, unpack the local package and load again; on a
        /// second failure, parse the embedded resource. The result of UnZipFile is ignored because
        /// the second Load attempt decides.
        /// </summary>
        private static void LoadXML()
        {
            try
            {
                xmldoc.Load(xmlFilePath);
            }
            catch
            {
                UnZipFile(packageFileFullName);
                try
                {
                    xmldoc.Load(xmlFilePath);
                }
                catch
                {
                    // gdy nie zostanie znaleziony plik ze zdefiniowanymi urzadzeniami
                    // to zostanie zaladowana plik zawarty w zasobach
                    xmldoc.LoadXml(xmlReplacement);
                }
            }

        }

        /// <summary>
        /// Runs on the thread that completes BeginGetResponse, with the request object passed
        /// through AsyncState. The whole response body is read in 32-character chunks as UTF-8 into
        /// a StringWriter and treated as the remote MD5 of the package. Any exception from the
        /// response or the reading is logged as an error instead of propagating.
        /// </summary>
        private static void RespCallback(IAsyncResult ar)
        {
            try
            {
                HttpWebRequest webRequest = (HttpWebRequest)ar.AsyncState;
                HttpWebResponse response = (HttpWebResponse)webRequest.EndGetResponse(ar);
                int count = 0;
                StreamReader sr;
                StringWriter st;
                char[] cbuffer = new char[32];
                sr = new StreamReader(response.GetResponseStream(), Encoding.UTF8);
                st = new StringWriter();
                count = sr.Read(cbuffer, 0, 32);
                while (count != 0)
                {
                    st.Write(cbuffer, 0, count);
                    count = sr.Read(cbuffer, 0, 32);
                }
                sr.Close();
                response.Close();

                string localhash = GetMD5HashFromFile(packageFileFullName);
                string webpagehash = st.ToString();

                // Only a body of exactly 32 characters counts as a hash. A body with a trailing
                // newline (33 characters) or an error page falls into the no-new-versions branch,
                // as does a hash equal to the local one.
                if (webpagehash.Length == 32 && !localhash.Equals(webpagehash))
                {
                    Trace.Info("Dostępne są nowe wersje oprogramowania.");
                    // The prompt is shown from the callback thread, and the download starts only
                    // after the user answers Yes.
                    if (MessageBox.Show("Dostępne są nowe wersje oprogramowania.\nCzy pobrać?", "Nowe wersje oprogramowania",
                        MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                    {
                        WebClient client = new WebClient();
                        // Specify a DownloadFileCompleted handler here...
                        client.DownloadFileCompleted += new System.ComponentModel.AsyncCompletedEventHandler(Client_DownloadFileCompleted);
                        // The expected hash travels as the user state of the async download, so
                        // the completion handler can verify the file against the same value.
                        client.DownloadFileAsync(new Uri(siteAddress + packageName), packageFileFullNameTemp, webpagehash);

                        Trace.Info("Pobieranie nowych wersji oprogramowania...");
                    }
                    else
                    {
                        Trace.Info("Anulowano pobieranie nowych wersji oprogramowania.");
                    }
                }
                else
                {
                    Trace.Info("Brak nowych wersji oprogramowania");
                }
            }
            catch (Exception exp)
            {
                Trace.Error("Błąd podczas pobierania danych: " + exp.Message);
            }
        }

        /// <summary>
        /// On a download error it only logs, and the .tmp file is left as it is. On success it
        /// compares the temp file's MD5 with the hash passed as user state. Only on a match is the
        /// old package deleted, the temp file copied over it and the result unpacked.
        /// DownloadFinishEvent fires only when unpacking returns true. The temp file is deleted in
        /// both the match and mismatch branches.
        /// </summary>
        private static void Client_DownloadFileCompleted(object sender, System.ComponentModel.AsyncCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                Trace.Error(e.Error.Message);
            }
            else
            {
                Trace.Info("Pobrano paczkę z nowymi wersjami oprogramowania. Rozpakowywanie...");
                string localhash = GetMD5HashFromFile(packageFileFullNameTemp);
                string webpagehash = (string)e.UserState;
                if (localhash.Equals(webpagehash))
                {
                    // Suma MD5 ok
                    if (File.Exists(packageFileFullName))
                        File.Delete(packageFileFullName);
                    File.Copy(packageFileFullNameTemp, packageFileFullName);
                    if (UnZipFile(packageFileFullName))
                    {
                        // powiadom o zakonczeniu
                        if (downloadFinish != null)
                            downloadFinish(); // trigger FinishEvent
                        Trace.ImportantInfo("Nowe wersje oprogramowania są gotowe do użycia.");

                    }
                    else
                    {
                        Trace.Error("Nie udało się rozpakować paczki z nowymi wersjami oprogramowania.");
                    }
                }
                else
                {
                    Trace.Error("Błędna suma kontrolna pobranej paczki.");
                }
                // Runs after both the success and checksum-failure branches, so a rejected
                // download leaves nothing behind under the temp name.
                File.Delete(packageFileFullNameTemp);
            }
        }

        /// <summary>
        /// Returns as soon as the request is started; the result is handled in RespCallback. The
        /// checksum page name is appended directly to site. Exceptions from Create or
        /// BeginGetResponse propagate to the caller, and later ones are caught inside the callback.
        /// </summary>
        public static void GetPagePackageChecksum(string site)
        {
            HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create(site + checksumPage);
            webRequest.BeginGetResponse(new AsyncCallback(RespCallback), webRequest);
        }

        public static void CheckForNewFirmware()
        {
            try
            {
                Trace.Info("Sprawdzanie dostępności nowych wersji oprogramowania na urządzenia...");
                // Exceptions thrown while creating or starting the request are logged here;
                // failures during the response are logged by RespCallback instead.
                DeviceXML.GetPagePackageChecksum(siteAddress);
            }
            catch (Exception exp)
            {
                Trace.Error(exp.Message);
            }
        }

        /// <summary>
        /// Returns the icon attribute (position 2, decimal) of the first Device whose id attribute
        /// (position 0, hex) equals the type, or 99 when none matches. Convert.ToInt32 with base 16
        /// accepts an optional 0x prefix, so 0x1A and 1A both give 26.
        /// </summary>
        public static int GetIconIndex(DevType type)
        {
            LoadXML();
            XmlNodeList nodeList = xmldoc.GetElementsByTagName("Device");

            for (int i = 0; i < nodeList.Count; i++)
            {
                XmlAttributeCollection attributes = nodeList[i].Attributes;
                // 0=Id; 1=Name; 2=Icon; 3=MCU
                int devID = Convert.ToInt32(attributes[0].Value, 16);
                if (devID == (int)type)
                {
                    return Convert.ToInt32(attributes[2].Value, 10);
                }
            }
            return 99;
        }

        /// <summary>
        /// Matches the Name attribute exactly and case-sensitively. The id is parsed after dropping
        /// its first two characters, so ids are expected to carry a two-character prefix; 0x1A
        /// becomes 1A, which is 26. An unmatched name returns DevType.unknown.
        /// </summary>
        public static DevType GetTypeByName(string name_to_conv_to_id)
        {
            LoadXML();
            XmlNodeList nodeList = xmldoc.GetElementsByTagName("Device");

            for (int i = 0; i < nodeList.Count; i++)
            {
                XmlAttributeCollection attributes = nodeList[i].Attributes;
                // 0=Id; 1=Name; 2=Icon; 3=MCU
                if (attributes[1].Value.Equals(name_to_conv_to_id))
                {
                    int devID = int.Parse(attributes[0].Value.Substring(2), System.Globalization.NumberStyles.HexNumber);
                    return (DevType)devID;
                }
            }
            return DevType.unknown;
        }

        /// <summary>
        /// Returns the name attribute of the first Device whose hex id equals the type, or a fixed
        /// unknown-device text when none matches.
        /// </summary>
        public static string GetName(DevType type)
        {
            LoadXML();
            XmlNodeList nodeList = xmldoc.GetElementsByTagName("Device");

            for (int i = 0; i < nodeList.Count; i++)
            {
                XmlAttributeCollection attributes = nodeList[i].Attributes;
                // 0=Id; 1=Name; 2=Icon; 3=MCU
                int devID = Convert.ToInt32(attributes[0].Value, 16);
                if (devID == (int)type)
                {
                    return attributes[1].Value;
                }
            }
            return "Nieznane urządzenie";
        }

        /// <summary>
        /// Returns attribute position 3, the MCU name, which the page and timing lookups compare
        /// with element names. For an unknown type it returns the same fixed text as GetName.
        /// </summary>
        public static string GetMcu(DevType type)
        {
            LoadXML();
            XmlNodeList nodeList = xmldoc.GetElementsByTagName("Device");

            for (int i = 0; i < nodeList.Count; i++)
            {
                XmlAttributeCollection attributes = nodeList[i].Attributes;
                // 0=Id; 1=Name; 2=Icon; 3=MCU
                int devID = Convert.ToInt32(attributes[0].Value, 16);
                if (devID == (int)type)
                {
                    return attributes[3].Value;
                }
            }
            return "Nieznane urządzenie";
        }

        /// <summary>
        /// Timing elements are nested under an element whose name equals the device's MCU string.
        /// The method returns attribute position 1 (WriteTimeMS) of the first tagName element whose
        /// parent name matches. GetMcu, which reloads the document, is called on every iteration.
        /// When no element matches, a plain Exception is thrown instead of a default value.
        /// </summary>
        public static int GetPageWriteTime(DevType devType, string tagName)
        {
            LoadXML();
            XmlNodeList nodeList = xmldoc.GetElementsByTagName(tagName);

            for (int i = 0; i < nodeList.Count; i++)
            {
                // o ile dany typ tagName jest dla danego mikrokontrolera
                if (GetMcu(devType) == nodeList[i].ParentNode.Name)
                {
                    XmlAttributeCollection attributes = nodeList[i].Attributes;
                    // 0=Size; 1=WriteTimeMS;
                    int writeTime = Convert.ToInt32(attributes[1].Value);
                    return writeTime;
                }
            }
            throw new Exception("Nie znaleziono");
        }
        /// <summary>
        /// Same search as GetPageWriteTime, but returns attribute position 0 (Size) as a decimal
        /// integer; it throws when no element under the device's MCU element carries tagName.
        /// </summary>
        public static int GetPageSize(DevType devType, string tagName)
        {
            LoadXML();
            XmlNodeList nodeList = xmldoc.GetElementsByTagName(tagName);

            for (int i = 0; i < nodeList.Count; i++)
            {
                // o ile dany typ tagName jest dla danego mikrokontrolera
                if (GetMcu(devType) == nodeList[i].ParentNode.Name)
                {
                    XmlAttributeCollection attributes = nodeList[i].Attributes;
                    // 0=Size; 1=WriteTimeMS;
                    int size = Convert.ToInt32(attributes[0].Value);
                    return size;
                }
            }
            throw new Exception("Nie znaleziono");
        }
        /// <summary>
        /// Same parent-name search, but these elements have three attributes, and the write time is
        /// at position 2.
        /// </summary>
        public static int GetByteWriteTime(DevType devType, string tagName)
        {
            LoadXML();
            XmlNodeList nodeList = xmldoc.GetElementsByTagName(tagName);

            for (int i = 0; i < nodeList.Count; i++)
            {
                // o ile dany typ tagName jest dla danego mikrokontrolera
                if (GetMcu(devType) == nodeList[i].ParentNode.Name)
                {
                    XmlAttributeCollection attributes = nodeList[i].Attributes;
                    // 0=SizeB; 1=SizeW; 2=WriteTimeMS; 
                    int writeTime = Convert.ToInt32(attributes[2].Value);
                    return writeTime;
                }
            }
            throw new Exception("Nie znaleziono");
        }
        /// <summary>
        /// The tag is fixed to DeviceCodePage. The value returned is attribute position 3, which
        /// the map below lists as RowWriteTime, read as a decimal integer.
        /// </summary>
        public static int GetCodePageEraseTime(DevType devType)
        {
            string tagName = "DeviceCodePage";
            LoadXML();
            XmlNodeList nodeList = xmldoc.GetElementsByTagName(tagName);

            for (int i = 0; i < nodeList.Count; i++)
            {
                // o ile dany typ tagName jest dla danego mikrokontrolera
                if (GetMcu(devType) == nodeList[i].ParentNode.Name)
                {
                    XmlAttributeCollection attributes = nodeList[i].Attributes;
                    // 0=SizeB; 1=SizeW; 2=RowSize; 3=RowWriteTime; 4=PageWriteTime;
                    int writeTime = Convert.ToInt32(attributes[3].Value);
                    return writeTime;
                }
            }
            throw new Exception("Nie znaleziono");
        }

        /// <summary>
        /// Unlike the other lookups, this one reads attributes by name (id as hex, settings as
        /// decimal), so attribute order does not matter here. It returns 0 both when the device is
        /// absent and when it has no settings attribute.
        /// </summary>
        public static int GetDataSettingsSize(DevType devType)
        {
            LoadXML();

            XmlNodeList nodeList = xmldoc.GetElementsByTagName("Device");

            for (int i = 0; i < nodeList.Count; i++)
            {
                XmlAttributeCollection attributes = nodeList[i].Attributes;
                int devID = Convert.ToInt32(attributes.GetNamedItem("id").Value, 16); // 16=Hex
                if (devID == (int)devType)
                {
                    // dane settings o dlugosci settingsSize
                    XmlNode settingsAttributeSize = attributes.GetNamedItem("settings");
                    if (settingsAttributeSize == null)
                        return 0;
                    return Convert.ToInt32(settingsAttributeSize.Value);
                }
            }
            return 0;
        }


        /// <summary>
        /// Always returns a new, empty ImageList.
        /// </summary>
        public static ImageList GetImageList()
        {
            ImageList iml = new ImageList();
            return iml;
        }

        /// <summary>
        /// Builds one FirmwareFile per DeviceProgram element. The device type comes from the parent
        /// element's first attribute parsed as hex, and the path is the firmware folder joined with
        /// the file attribute. The other three attributes are read by position in the order file,
        /// release, summary, changes.
        /// </summary>
        public static FirmwareFile[] GetFirmwareFiles()
        {
            List<FirmwareFile> list = new List<FirmwareFile>();

            LoadXML();

            XmlNodeList nodeList = xmldoc.GetElementsByTagName("DeviceProgram");
            for (int i = 0; i < nodeList.Count; i++)
            {
                XmlAttributeCollection attributes = nodeList[i].Attributes;
                FirmwareFile file = new FirmwareFile();
                //0=file; 1=release; 2=summary; 3=changes;
                file.devType = (DevType)Convert.ToInt32(nodeList[i].ParentNode.Attributes[0].Value, 16);
                file.path = xmlPath + attributes[0].Value;
                file.version = attributes[1].Value;
                file.summary = attributes[2].Value;
                file.changes = attributes[3].Value;
                list.Add(file);
            }
            return list.ToArray();
        }
        /// <summary>
        /// Same mapping as the parameterless overload, but it keeps only DeviceProgram elements
        /// whose parent's first attribute, read as hex, equals devType; with no match the array is
        /// empty.
        /// </summary>
        public static FirmwareFile[] GetFirmwareFiles(DevType devType)
        {
            List<FirmwareFile> list = new List<FirmwareFile>();

            LoadXML();

            XmlNodeList nodeList = xmldoc.GetElementsByTagName("DeviceProgram");
            for (int i = 0; i < nodeList.Count; i++)
            {
                if ((int)devType == Convert.ToInt32(nodeList[i].ParentNode.Attributes[0].Value, 16))
                {
                    XmlAttributeCollection attributes = nodeList[i].Attributes;
                    FirmwareFile file = new FirmwareFile();
                    //0=file; 1=release; 2=summary; 3=changes;
                    file.devType = (DevType)Convert.ToInt32(nodeList[i].ParentNode.Attributes[0].Value, 16);
                    file.path = xmlPath + attributes[0].Value;
                    file.version = attributes[1].Value;
                    file.summary = attributes[2].Value;
                    file.changes = attributes[3].Value;
                    list.Add(file);
                }
            }
            return list.ToArray();
        }

    }
}
