/*
 * Builds the credits panel's scroll content once, during Init. The layout receives, in order: a
 * link line, each credit group as a title followed by its names, a closing notice line and the
 * logo prefab. Spacing is added between these entries, and then CreateSections instantiates
 * everything. The text and logo templates are hidden or destroyed only after they have been used.
 */
using System.Collections.Generic;
using UnityEngine;

public class PauseCreditUIPanel : PauseMenuPanelUI
{
    public CreditDataSettings creditSettings;
    public AutoVerticalLayout autoLayout;
    public tk2dTextMesh versionText;
    public tk2dTextMesh creditsTitleTextMeshPrefab;
    public tk2dTextMesh creditsNameTextMeshPrefab;
	public GameObject    m_teldaFenLogo = null;

    const float nameSpacing = 0.05f;
    const float titleSpacing = 0.2f;
    const float endLogoSpacing = 0.1f;

    public override void Init(PauseMenuUI _pauseUI)
	{
		base.Init (_pauseUI);

        m_titleTxt.text = Language.Get("ui_popup_credits_title");

        // Update version information.
        versionText.text = "v" + Application.version;

        // Spacing rule: 0.05 after a title and between names, but not after a group's last name.
        // 0.2 goes between groups but not after the last one. With groups of 2 and 1 names: link,
        // 0.2, title, 0.05, name, 0.05, name, 0.2, title, 0.05, name, then 0.2 before the notice.
        List<CreditData> creditDataList = creditSettings.creditDataList;

        // Start off with the Evmevan website.
		autoLayout.AppendSection(
			new tk2dTextMeshLayoutSection
			{
				textMeshPrefab = creditsNameTextMeshPrefab,
				textAnchor = TextAnchor.MiddleCenter,
				text = "www.evmevan.example",
			});

        autoLayout.AppendSpace(titleSpacing);

        // If the list is empty, this loop adds nothing, and the 0.2 below follows straight after
        // the first 0.2.
        for (int i = 0; i < creditDataList.Count; i++)
        {
            // The entry's titleLocalizedId is placed as the title text unchanged.
            autoLayout.AppendSection(
                new tk2dTextMeshLayoutSection
                {
                    textMeshPrefab = creditsTitleTextMeshPrefab,
                    textAnchor = TextAnchor.MiddleCenter,
                    text = creditDataList[i].titleLocalizedId,
                });

            autoLayout.AppendSpace(nameSpacing);

            for (int j = 0; j < creditDataList[i].names.Count; j++)
            {
                autoLayout.AppendSection(
                    new tk2dTextMeshLayoutSection
                    {
                        textMeshPrefab = creditsNameTextMeshPrefab,
                        textAnchor = TextAnchor.MiddleCenter,
                        text = creditDataList[i].names[j],
                    });

                if (j != creditDataList[i].names.Count - 1)
                {
                    autoLayout.AppendSpace(nameSpacing);
                }
            }

            if (i != creditDataList.Count - 1)
            {
                autoLayout.AppendSpace(titleSpacing);
            }
        }
        // This explicit gap replaces the group gap skipped after the last group.
        autoLayout.AppendSpace(titleSpacing);
        autoLayout.AppendSection(
            new tk2dTextMeshLayoutSection
            {
                textMeshPrefab = creditsNameTextMeshPrefab,
                textAnchor = TextAnchor.MiddleCenter,
                text = "(C) 2017 Evmevan",
            });

        // 0.05 plus 0.1 puts 0.15 between the notice line and the logo.
        autoLayout.AppendSpace(nameSpacing);
        autoLayout.AppendSpace(endLogoSpacing);

        // The logo gets a fixed 1.68 by 0.67 box in the layout; a further 0.1 gap is added below
        // it.
        autoLayout.AppendSection(
            new GameObjectLayoutSection
            {
                gameObjectPrefab = m_teldaFenLogo,
                width = 1.68f,
                height = 0.67f,
            });
        autoLayout.AppendSpace(endLogoSpacing);

        // The sections are created from the template objects, so the templates must still exist at
        // this point.
        autoLayout.CreateSections();

		// After templates are used for generation, they should be hidden.
        creditsTitleTextMeshPrefab.gameObject.SetActive(false);
        creditsNameTextMeshPrefab.gameObject.SetActive(false);
		// The logo template is destroyed rather than hidden; Init must therefore run only once,
		// because a second run would reference the destroyed object.
		Destroy(m_teldaFenLogo.gameObject);
	}
}
