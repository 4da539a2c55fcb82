using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.IO;
using System.Linq;
using Resto.Front.Api;

namespace SQLCompact
{
    internal static class SQL40
    {
        /// <summary>
        /// Registers the provider by editing the in-memory system.data section, so the config file
        /// on disk is not changed.
        /// </summary>
        public static void Initialize()
        {
            try
            {
                const string SQL_DESCRIPTION = @"Microsoft SQL Server Compact Data Provider 4.0";
                const string SQL_INVARIANT = @"System.Data.SqlServerCe.4.0";
                const string SQL_NAME = @".NET Framework Data Provider for Microsoft SQL Server Compact";
                const string SQL_TYPE = @"System.Data.SqlServerCe.SqlCeProviderFactory, System.Data.SqlServerCe, Version=4.0.0.0, Culture=neutral, PublicKeyToken=89845dcd8080cc91";

                DataSet ds = ConfigurationManager.GetSection("system.data") as DataSet;

                if (ds != null && ds.Tables.Count > 0)
                {
                    DataTable dt = ds.Tables[0];
                    // Only the first row with this invariant name is removed; the break is needed
                    // because the row collection cannot change while it is being enumerated.
                    foreach (DataRow dataRow in dt.Rows)
                    {
                        if (dataRow["InvariantName"] as string == SQL_INVARIANT)
                        {
                            dt.Rows.Remove(dataRow);
                            break;
                        }
                    }
                    // If a row with the same invariant name is still present, adding this one
                    // raises a ConstraintException, which is handled below.
                    dt.Rows.Add(SQL_DESCRIPTION, SQL_NAME, SQL_INVARIANT, SQL_TYPE);
                }

                PluginContext.Log.Info(@"Microsoft SQL Server Compact Data Provider 4.0 connected");
            }
            catch (ConstraintException)
            {
                PluginContext.Log.Info(@"Microsoft SQL Server Compact Data Provider 4.0 not connected");
            }
        }

        //metode help sa ajuta in cazul in care este nevoie de x86 sau x32 
        public static string EnsureStoragePath(string storagePath)
        {

            //Daca sistemul nu este pe 64 bit sau este un proces CLR pe 64 de biti , functia va returna insasi caile
            if (!Environment.Is64BitOperatingSystem || Environment.Is64BitProcess)
            {
                return storagePath;
            }

            //Daca sistemul ste pe 64 de biti functia caile path-urilor returnate vor fii schimbate in SysWOW64 
            string[] storagePaths = storagePath.Split(Path.DirectorySeparatorChar)
            .Select(s => s.ToLower() == @"system32" ? @"SysWOW64" : s).ToArray();

            //Daca rezultatul este diferit ne intereseaza numai raspunsul pozitiv
            if (!storagePaths.Contains(@"SysWOW64"))
            {
                // Paths without a system32 segment, in any letter case, come back unchanged.
                return storagePath;
            }

            string path = string.Empty;
            bool isFirst = true;

            //Daca caile sunt pe 64 bit este nevoie de x86 sau x32 si vom schimba folderul de system32 /SysWOW64
            foreach (var p in storagePaths)
            {
                // The first segment must be a drive such as "C:". Without the inserted separator,
                // Combine would give "C:Windows". For "C:\Windows\System32\Data" this creates
                // "C:\", "C:\Windows", "C:\Windows\SysWOW64" and "C:\Windows\SysWOW64\Data".
                path = Path.Combine(path, isFirst ? p.Insert(2, Path.DirectorySeparatorChar.ToString()) : p);
                if (isFirst) isFirst = false;
                if (!Directory.Exists(path))
                {
                    PluginContext.Log.InfoFormat("Creating '{0}'", path);
                    Directory.CreateDirectory(path);
                }
            }

            // The path is joined from the segments, so "C:" gets its separator back here.
            return string.Join(Path.DirectorySeparatorChar.ToString(), storagePaths);
        }
    } 
}
