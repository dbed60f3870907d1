namespace MelleLio
{
    /// <summary>
    /// 주문 주소 정보 (주소 검색 결과 + 접수에 넘기는 값)
    /// </summary>
    public class ADDRESS_INFO
    {
        public string lat, lon, w_lat, w_lon;          // 좌표
        public string sido, sigungu, bumd, humd, dong; // 시도, 시군구, 법정동, 행정동, 동(POI)
        public string umd_detail, road, road_detail;   // 지번, 도로명, 건물번호
        public string building_name, buildingDetail;   // 건물명, 상세주소
        public string org_address, org_address_new;    // 원 구주소, 원 신주소
        public string baemin_order_no, food_money, contacts, user_addr_type, pay_type, memo, distance;
        public int delivery_money, delivery_extra_money;
    }

    public class MONEY_RESULT
    {
        public string money;
        public string distance;
    }

    /// <summary>
    /// 배송 불가/가능 구역 판단 결과 (GetImposibleOrPosibleeArea)
    /// </summary>
    public enum AREA_CHEK_RESULT_TYPE
    {
        IMPOSIBLE_AREA = -1,
        DISTANCE_MONEY = 0,
        AREA_MONEY = 1,
    }
}
