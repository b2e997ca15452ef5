// the value is the staff's id in StaffSettings (the first staff, given at start)
public enum STAFF_TYPE
{
    FairyArcher = 1
}
