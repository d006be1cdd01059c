/*
 * Login roles numbered 0 to 3 by order; with no access modifier the enum is internal.
 */
namespace Alsaren.vCloud.Protocol.Infrastructures
{
    enum LoginType
    {
        Admin,
        Terminal,
        User,
        AfterSalesUser
    }
}
