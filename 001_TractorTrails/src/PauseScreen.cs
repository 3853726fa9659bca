/*
 * Composes the pause screen from a button panel and the bottom panel, both parented to this
 * screen. It creates them hidden, forwards updates, button presses and show or hide calls to each,
 * and disposes them along with itself.
 */
using GarnoLio;

namespace TractorTrails
{
	public class PauseScreen : UIPanel {

		// Attributes
		protected PauseButtonPanel m_pButtonPanel;
		protected PauseBottomPanel m_pBottomPanel;

		// ctor
		public PauseScreen() : base() {
			m_pButtonPanel = null;
			m_pBottomPanel = null;
		}

        // dtor
        public override void Dispose() {
            if (m_pButtonPanel != null)
            {
                m_pButtonPanel.Dispose();
                m_pButtonPanel = null;
            }
            if (m_pBottomPanel != null)
            {
                m_pBottomPanel.Dispose();
                m_pBottomPanel = null;
            }
            // dispose base
            base.Dispose();
        }

		// Accessors
		// we don't need accessors because the attributes are local to the class
		
		// Reset
		public void Reset()
        {
 			// Hides both panels and calls UpdateStars on the button panel; they stay hidden until
 			// Show(true).
 			if (m_pButtonPanel != null)
            {
                m_pButtonPanel.Hide();
                m_pButtonPanel.UpdateStars();
            }
            if (m_pBottomPanel != null)
                m_pBottomPanel.Hide();
        }
		
		// Mutators
		// Not needed

		// Create
		public override void Create() {
            if (m_pButtonPanel == null)
            {
                m_pButtonPanel = new PauseButtonPanel();
                // The parent is set before Create so each child can build its matrix from this
                // screen; each child is hidden right after creation.
                m_pButtonPanel.SetParent(this);
                m_pButtonPanel.Create();
                m_pButtonPanel.Hide();
            }
            if (m_pBottomPanel == null)
            {
                m_pBottomPanel = new PauseBottomPanel();
                m_pBottomPanel.SetParent(this);
                m_pBottomPanel.Create();
                m_pBottomPanel.Hide();
            }
		}

		// Update
		public override void Update(float TElapse) {
			// update base which will update the children
			base.Update(TElapse);
            if (m_pButtonPanel != null) m_pButtonPanel.Update(TElapse);
            if (m_pBottomPanel != null) m_pBottomPanel.Update(TElapse);
		}

		// UpdateMatrix
		public override void UpdateMatrix() {
            // no need to update
		}

		// TouchBtnPressed
		public override void TouchBtnPressed(GameObjectSpriteBtn pBtn) {
			// Every press goes to both panels; each one acts only on buttons it owns.
			if (m_pButtonPanel != null) m_pButtonPanel.TouchBtnPressed(pBtn);
            if (m_pBottomPanel != null) m_pBottomPanel.TouchBtnPressed(pBtn);
		}

        // Custom
        public void Show(bool show)
        {
            // Show(false) hides the panels the same way Reset does but does not call UpdateStars.
            if (show)
            {
                if (m_pButtonPanel != null) m_pButtonPanel.Show();
                if (m_pBottomPanel != null) m_pBottomPanel.Show();
            }
            else
            {
                if (m_pButtonPanel != null) m_pButtonPanel.Hide();
                if (m_pBottomPanel != null) m_pBottomPanel.Hide();
            }
        }
	};

};
