/*
 * Appends time-stamped lines to one text file whose dated name is fixed when the object is built,
 * so an instance keeps that file however long it lives.
 */
using System;
using System.IO;

namespace MelleLio
{
    /// <summary>
    /// 폴더 안에 LOG_TYPE 단위(일/월)로 한 파일씩 남기는 로그: prefix + yyyyMMdd(yyyyMM) + suffix + .txt
    /// </summary>
    public class LogManager
    {
        /// <summary>
        /// Static, so writes through any instance in this process take turns on one lock.
        /// </summary>
        private static readonly object sync = new object();
        private readonly string m_sLogPath;

        public LogManager(string folder, LOG_TYPE type, string prefix, string suffix)
        {
            if (!Directory.Exists(folder))
                Directory.CreateDirectory(folder);
            m_sLogPath = Path.Combine(folder, prefix + DateTime.Now.ToString(type == LOG_TYPE.DAILY ? "yyyyMMdd" : "yyyyMM") + suffix + ".txt");
        }

        public void writeLine(string data)
        {
            try
            {
                lock (sync)
                {
                    // Append mode creates the file on the first write, and the file is released
                    // after every line.
                    using (StreamWriter writer = new StreamWriter(m_sLogPath, true))
                    {
                        writer.WriteLine(DateTime.Now.ToString("[yyyyMMdd HH:mm:ss]\t") + data);
                    }
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
