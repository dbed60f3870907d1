using Newtonsoft.Json;
using System;

namespace MelleLio.ANewFoodShop
{
    /// <summary>
    /// 주소정보 CLASS
    /// </summary>
    [Serializable]
    public class AddressInfo
    {
        /// <summary>
        /// 요청주소 정보
        /// </summary>
        public RequestAddress RequestAddress { get; set; }
        /// <summary>
        /// 도로명 주소 정보
        /// </summary>
        public RoadAddressInfo RoadAddressInfo { get; set; }
        /// <summary>
        /// 지번 주소 정보
        /// </summary>
        public LotAddressInfo LotAddressInfo { get; set; }
        /// <summary>
        /// 좌표 주소 정보
        /// </summary>
        public GeoCodingInfo GeoCodingInfo { get; set; }
    }

    public class RequestAddress
    {
        /// <summary>
        /// 입력된 원본주소
        /// </summary>
        public string OriginAddress { get; set; }
        /// <summary>
        /// 입력된 주소 형 타입
        /// </summary>
        public AddressType AddressType { get; set; }
        /// <summary>
        /// 대 입력구분
        /// </summary>
        public string Large { get; set; }
        /// <summary>
        /// 중 입력구분
        /// </summary>
        public string Middle { get; set; }
        /// <summary>
        /// 소 입력구분
        /// </summary>
        public string Small { get; set; }
        /// <summary>
        /// 지번/도로명 상세 주소 정보
        /// </summary>
        public string Detail { get; set; }
        /// <summary>
        /// 건물 번호 입력
        /// </summary>
        public string Code { get; set; }
        /// <summary>
        /// 기타주소
        /// </summary>
        public string Etc { get; set; }
        /// <summary>
        /// 주소 파싱후 주소
        /// </summary>
        public string ParseAddress { get; set; }
        /// <summary>
        /// 주소 보정후 주소
        /// </summary>
        public string ResultAddress { get; set; }     
    }

    public class LotAddressInfo
    {
        /// <summary>
        /// 사용된 API
        /// </summary>
        public UseAPI UseAPI { get; set; }
        /// <summary>
        /// 지번 주소 전체 문자열
        /// </summary>
        public string FullAddress { get; set; }
        /// <summary>
        /// 지번 시/도
        /// </summary>
        public string Sido { get; set; }
        /// <summary>
        /// 지번 시/군/구
        /// </summary>
        public string Sigungu { get; set; }
        /// <summary>
        /// 지번 읍/면/동
        /// </summary>
        public string Dong { get; set; }
        /// <summary>
        /// 리
        /// </summary>
        public string Ri { get; set; }
        /// <summary>
        /// 산여부  및 지번본번/부번
        /// </summary>
        public string Jibun { get; set; }
        /// <summary>
        /// 지번기타 건물명
        /// </summary>
        public string Etc { get; set; }
    }

    public class RoadAddressInfo
    {
        /// <summary>
        /// 사용된 API
        /// </summary>
        public UseAPI UseAPI { get; set; }
        /// <summary>
        /// 도로명 주소 전체 문자열
        /// </summary>
        public string FullAddress { get; set; }
        /// <summary>
        /// 도로명 시/도
        /// </summary>
        public string Sido { get; set; }
        /// <summary>
        /// 도로명 시/군/구
        /// </summary>
        public string Sigungu { get; set; }
        /// <summary>
        /// 도로명 읍/면/동
        /// </summary>
        public string Dong { get; set; }
        /// <summary>
        /// 도로명 로
        /// </summary>
        public string Road { get; set; }
        /// <summary>
        /// 도로명 상세 주소/건물 번호 정보
        /// </summary>
        public string Detail { get; set; }
        /// <summary>
        /// 도로명 기타 건물명
        /// </summary>
        public string Etc { get; set; }
    }

    public class GeoCodingInfo
    {
        /// <summary>
        /// 사용된 api
        /// </summary>
        public UseAPI UseAPI { get; set; }
        /// <summary>
        /// 경도
        /// </summary>
        public double Longitude { get; set; }
        /// <summary>
        /// 위도 
        /// </summary>
        public double Latitude { get; set; }
        /// <summary>
        /// 경도 전용 아이템
        /// </summary>
        public int ObrovioLongitude
        {
            get
            {               
                return Convert.ToInt32(Longitude * 360000.0);
            }
        }
        /// <summary>
        /// 위도 전용 아이템
        /// </summary>
        public int ObroVioLatitude
        {
            get
            {
                return Convert.ToInt32(Latitude * 360000.0);
            }
        }
    }

    public enum AddressType
    {
        NONE      = 0,
        LOT       = 1,
        ROAD      = 2,
        BUILDING  = 3,
        DONG      = 5,
        NAME      = 7,
        ETC       = 9,
    }

    public enum UseAPI
    {
        NONE  = 0,
        POI   = 1,
        OBROVIO = 2,
        NAVER = 3,
        KAKAO = 4,
    }
}
