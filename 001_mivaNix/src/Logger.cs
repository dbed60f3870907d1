using System;
using System.IO;

namespace mivaNix
{
    public sealed class Logger          /// 싱글톤 패턴(Singleton)
    {
        private Logger(string sLogPath) /// 로그 파일 경로를 받아서 파일경로 초기화 함수 호출
        {
            m_sLogPath = sLogPath;
            SetPath();
        }

        private Logger() : this(Path.Combine(Directory.GetCurrentDirectory(), "Log")){          /// 파일 경로를 받지 않는다면 현재 실행 경로 + Log 폴더로 자동 생성
           
        }

        private static readonly Lazy<Logger> instance = new Lazy<Logger>(() => { return new Logger(); });
        public static Logger GetInstance
        {
            get { return instance.Value; }
        }

        public string m_sLogPath = "";

        private void SetPath() /// 파일 경로를 기준으로 폴더가 없다면 자동 생성하고, 파일 이름은 mivaNix_yyyyMMdd.txt 로 일 별로 생성되게함. 7일 기간 지난 로그는 알아서 지움
        {              
            string sFileName = "";
            sFileName = "mivaNix_";
            sFileName += DateTime.Now.ToString("yyyyMMdd");
            sFileName += ".txt";

            if (!Directory.Exists(m_sLogPath))                  /// 폴더 존재 여부 확인, 폴더가 없다면 생성
            {
                Directory.CreateDirectory(m_sLogPath);
            }

            DirectoryInfo dInfo = new DirectoryInfo(m_sLogPath);        /// 지난 7일 기간 로그 파일 삭제 시작
            try
            {
                if (Directory.Exists(m_sLogPath))
                {
                    string svrTime = sFileName;
                    svrTime = svrTime.Replace(".txt", "");
                    svrTime = svrTime.Replace("mivaNix_", "");
                    svrTime = svrTime.Insert(4, "-");
                    svrTime = svrTime.Insert(7, "-");
                    DateTime dtServerDate = DateTime.Parse(svrTime);

                    foreach (FileInfo fInfo in dInfo.GetFiles())
                    {
                        string sFileTime = fInfo.Name;
                        sFileTime = sFileTime.Replace(".txt", "");
                        sFileTime = sFileTime.Replace("mivaNix_", "");
                        sFileTime = sFileTime.Insert(4, "-");
                        sFileTime = sFileTime.Insert(7, "-");

                        if (svrTime == sFileTime) continue;

                        DateTime dtFileDate = DateTime.Parse(sFileTime);

                        if (Convert.ToInt16((dtServerDate - dtFileDate).Days.ToString()) > 7)
                        {
                            File.Delete(fInfo.FullName);
                        }
                    }
                }
            }
            catch (Exception)
            {

            }

             m_sLogPath = Path.Combine(m_sLogPath, sFileName); /// m_sLogPath 클래스 변수에 최종 로그 파일 경로를 저장
        }

        public void WriteLog(string data) ///로그 기록 함수, 파일에 이어서 기록
        {
            try
            {
                if (!m_sLogPath.EndsWith(DateTime.Now.ToString("yyyyMMdd") + ".txt"))   /// 날짜가 바뀌면 그 날의 파일로 (지난 로그 삭제 포함)
                    m_sLogPath = new Logger(Path.GetDirectoryName(m_sLogPath)).m_sLogPath;
                using (StreamWriter writer = new StreamWriter(m_sLogPath, true))
                {
                    writer.WriteLine(DateTime.Now.ToString("[yyyyMMdd HH:mm:ss]\t") + data);
                }
            }
            catch (Exception)
            {

            }
        }
    }
}
