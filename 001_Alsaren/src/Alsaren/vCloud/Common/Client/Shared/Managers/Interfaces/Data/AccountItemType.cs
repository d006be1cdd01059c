/*
 * Names the account profile fields, from small avatar to department, that a caller can refer to
 * one at a time.
 */
namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data
{
    public enum AccountItemType
    {
        SmallAvatar,        
        NickName,            
        UserName,              
        FullName,     
        Gender,            
        Region,             
        Hospital,           
        Department,         
    };
}
