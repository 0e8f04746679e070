/*
 * Recovers a player's login by sending the typed email to the GameSparks RetrievePassword event.
 * It then mails the returned user name and password to that address through SimpleEmailSender,
 * using SMTP settings copied from inspector fields on each send. The completion callback reports
 * the outcome and, on success, passes an action that swaps the recovery box for the login box.
 */
using System.ComponentModel;
using System.Net.Mail;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using GameSparks.Core;
using UnityEngine;
using UnityEngine.UI;

public class ForgotEmailController : MonoBehaviour {

	public GameObject LoginBox;
	public GameObject RecoveryBox;

	public InputField To;

	public string SMTPClient;
	public string UserName;
	public string UserPass;

	public string Subject;
	public string Body;

	public int SMTPPort;

	public void sendEmail() {
		SimpleEmailSender.emailSettings.STMPClient = SMTPClient.Trim();
		SimpleEmailSender.emailSettings.SMTPPort = SMTPPort;
		SimpleEmailSender.emailSettings.UserName = UserName.Trim();
		SimpleEmailSender.emailSettings.UserPass = UserPass.Trim();

		// The address is captured at click time, so the mail goes to what was typed then even if
		// the field changes before the response arrives.
		string dest = To.text;

		new LogEventRequest_RetrievePassword ().Set_EMAIL (dest).Send ((resp) => {
			if (resp.HasErrors) {
				BGM.ShowMSG ("There was an error sending you your password, please try again later (ERROR)", 5);
			} else {
				Body = "user name: " + resp.ScriptData.GetString("username") + "\npassword : " + resp.ScriptData.GetString("password");
				SimpleEmailSender.Send (dest, Subject, Body, null, SendCompletedCallback);
			}
		});
	}

	private void SendCompletedCallback(object sender, AsyncCompletedEventArgs e) {
		if (e.Cancelled || e.Error != null) {
			Debug.LogError ("Couldn't send password ==> " + (e.Error != null ? e.Error.ToString () : "cancelled"));
			BGM.ShowMSG ("There was an error sending you your password, please try again later", 5);
		} else {
			Debug.LogError ("Sent password");
			BGM.ShowMSG ("Your password has been sent to the e-mail entered, please check your e-mail then log in", 5, () => {
				RecoveryBox.SetActive(false);
				LoginBox.SetActive(true);
			});
		}
	}
}
