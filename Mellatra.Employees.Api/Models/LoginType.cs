/*
 * Password and UserName alias UserNamePassword (0); Sso aliases AccessToken (1).
 */
namespace Mellatra.Employees.Api.Models
{
	public enum LoginType
	{
		UserNamePassword = 0
		, AccessToken = 1
		, Password = UserNamePassword
		, UserName = UserNamePassword
		, Sso = AccessToken
	}
}
