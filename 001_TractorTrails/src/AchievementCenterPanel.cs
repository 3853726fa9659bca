/*
 * Slides an achievement scroll panel in from the parent's right edge and back out, using
 * m_showCoef (0 hidden, 1 fully shown) as the tween input. ShowScrollPanel sets the direction, and
 * Update moves the coefficient toward 0 or 1. UpdateMatrix turns the coefficient into a horizontal
 * offset and then flags the child so it rebuilds its matrix from this panel's m_mat. Input reaches
 * the child only once the panel is fully shown, except touch release. Create sizes the child from
 * m_width/m_height, so dimensions must be set first.
 */
using CSharpCommon;

namespace TractorTrails
{
	public class AchievementCenterPanel : UIPanel
	{
		protected AchievementScrollPanel m_pScrollPanel;

		protected bool				m_show;
		/// <summary>
		/// Animation progress from 0 to 1, changed at 3 units per second, so a full slide takes
		/// about a third of a second.
		/// </summary>
		protected float				m_showCoef;

		public AchievementCenterPanel() : base()
		{
			m_pScrollPanel = null;

			m_show         = false;
			m_showCoef     = 0.0f;
		}

		public override void Dispose()
		{
			if( m_pScrollPanel != null )
			{
				m_pScrollPanel.Dispose();
				m_pScrollPanel = null;
			}

			base.Dispose();
		}

		public override void Create()
		{
			if( m_pScrollPanel == null )
			{
				m_pScrollPanel = new AchievementScrollPanel();
				m_pScrollPanel.SetParent( this );

				m_pScrollPanel.SetDimension( m_width, m_height );

				m_pScrollPanel.Create();
			}
		}

		public override void Update( float TElapse )
		{
			if( m_show )
			{
				if( m_showCoef < 1.0f )
				{
					// Clamped so it never overshoots, for example 0.9 + 0.1 × 3 = 1.2 becomes 1.0;
					// SetUpdate is requested only while the value is still changing.
					m_showCoef = m_showCoef + TElapse * 3.0f;
					if( m_showCoef >= 1.0f )
					{
						m_showCoef = 1.0f;
					}

					SetUpdate();
				}
			}
			else
			{
				if( m_showCoef > 0.0f )
				{
					m_showCoef = m_showCoef - TElapse * 3.0f;
					if( m_showCoef <= 0.0f )
					{
						m_showCoef = 0.0f;
					}

					SetUpdate();
				}
			}


			base.Update( TElapse );

			if( m_pScrollPanel != null )
			{
				m_pScrollPanel.Update( TElapse );
			}
		}

		public void DrawFrames()
		{
			if( m_pScrollPanel != null )
			{
				m_pScrollPanel.DrawFrames();
			}
		}

		public override void UpdateMatrix()
		{
			GarnoLio.OEVector3 currPos = new GarnoLio.OEVector3();
			
			currPos.Set( 0, 0, 0 );

			GarnoLio.OEMatrix43 identity = new GarnoLio.OEMatrix43(true);

			GarnoLio.OEMaths.Matrix43_SetIdentity( ref identity );
			
			GarnoLio.OEVector3 vecFrom = new GarnoLio.OEVector3();
			GarnoLio.OEVector3 vecTo = new GarnoLio.OEVector3();
			
			if( m_pParent != null )
			{
				vecFrom.x = m_pParent.GetWidth();
				vecFrom.y = 0.0f;
				vecFrom.z = 0.0f;

				vecTo.x = 0.0f;
				vecTo.y = 0.0f;
				vecTo.z = 0.0f;

				// At coef 0, x is the parent's width, which puts the panel just past the parent's
				// right edge; at coef 1, x is 0. y stays 0 because its start and end are both
				// zero.
				currPos.x = Utils.QuadEaseInOutTween( m_showCoef, 1.0f, vecFrom.x, vecTo.x - vecFrom.x );
				currPos.y = Utils.QuadEaseInOutTween( m_showCoef, 1.0f, vecFrom.y, vecTo.y - vecFrom.y );
				currPos.z = 0.0f;

				GarnoLio.OEMaths.Matrix43_SetPosition( ref identity, currPos );

				// Position is local to the parent, so the parent's matrix must already be current
				// when this runs.
				Utils.Matrix43_MultMatrix43( ref m_mat, identity, m_pParent.GetMatrix() );
			}


			if( m_pScrollPanel != null )
			{
				// The child's placement depends on the m_mat just computed, so it is flagged only
				// after that recompute.
				m_pScrollPanel.SetUpdate();
			}
		}

		public override void TouchAdded( int index, GarnoLio.OEVector2 pPos )
		{
			// Ignores new touches during the slide so the list can't be dragged while it is
			// moving.
			if( m_showCoef < 1.0f )
			{
				return;
			}

			if( m_pScrollPanel != null )
			{
				m_pScrollPanel.TouchAdded( index, pPos );
			}

		}

		public override void TouchMoved( int index, GarnoLio.OEVector2 pFrom, GarnoLio.OEVector2 pTo )
		{
			if( m_showCoef < 1.0f )
			{
				return;
			}

			if( m_pScrollPanel != null )
			{
				m_pScrollPanel.TouchMoved( index, pFrom, pTo );
			}
		}

		public override void TouchRemoved( int index, GarnoLio.OEVector2 pPos )
		{
			// Release is not gated, so a touch that began while the panel was fully shown still
			// ends in the scroll panel even if hiding has started.
			if( m_pScrollPanel != null )
			{
				m_pScrollPanel.TouchRemoved( index, pPos );
			}
		}


		public override void TouchBtnPressed( GarnoLio.GameObjectSpriteBtn pBtn )
		{

			if( m_showCoef < 1.0f )
			{
				return;
			}

			if( m_pScrollPanel != null )
			{
				m_pScrollPanel.TouchBtnPressed(pBtn);
			}
		}


		public void ShowScrollPanel( bool show )
		{
			m_show = show;
		}

	}

}
