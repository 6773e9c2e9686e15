/*
 * Plays the title scene that Play's constructor loads: Reset or the start button opens level 1,
 * the view sways with input and eases back, and the logo keeps turning.
 */
using UnityEngine;
using Xunit;

public class TitleTests : Play
{
	[Fact]
	public void ResetOrTheStartButtonLoadsTheFirstLevel()
	{
		Do("press Reset; wait 1");
		Assert.Equal(1, Scene);
		// Program.Start returns to the title, so the button path is tried on its own.
		Program.Start();
		Do("wait 1; click TitleScreen.StartGame; wait 1");
		Assert.Equal(1, Scene);
	}

	[Fact]
	public void TheViewSwaysUpToThirtyDegreesAndEasesBack()
	{
		Transform camera = Find<TitleScreen>().transform;
		Vector3 swayed = new Vector3(0.5f, 0f, Mathf.Sqrt(0.75f));
		Do("axis ViewHorizontal 1; wait 1");
		Near(swayed, camera.rotation * Vector3.forward);
		// The third mouse number holds a button down. While held at the right edge, the 30-degree
		// sway stays; after release it eases back within 15 frames.
		Do("axis ViewHorizontal 0; mouse 800 300 1; wait 30");
		Near(swayed, camera.rotation * Vector3.forward);
		Do("mouse 800 300; wait 5");
		Assert.InRange((camera.rotation * Vector3.forward).x, 0.1f, 0.4f);
		Do("wait 10");
		Near(Vector3.forward, camera.rotation * Vector3.forward);
	}

	[Fact]
	public void TheLogoTurnsAgainAndAgain()
	{
		Transform logo = Find<Logo>().transform;
		int turns = 0;
		bool turned = false;
		for(int frame = 0; frame < 700; frame++)
		{
			Do("wait 1");
			// |w| below 0.9 means the logo is turned more than 2·acos 0.9 ≈ 51.7 degrees, and each
			// entry into that range counts as one turn.
			if(Mathf.Abs(logo.localRotation.w) < 0.9f && !turned)
				turns++;
			turned = Mathf.Abs(logo.localRotation.w) < 0.9f;
		}
		Assert.InRange(turns, 2, 3);
	}
}
