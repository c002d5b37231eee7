/*
 * Builds and runs a one-shot Silverlight storyboard that swaps ad grids. The three-grid
 * constructor picks one of four random transitions between the outgoing oldGrid and the incoming
 * currentGrid. The two-grid constructor only fades oldGrid out. Each effect builder attaches a
 * Completed handler to the storyboard, and Play stores the storyboard in the banner grid's
 * resources and starts it. On completion the handler stops and empties the storyboard, restores
 * opacity, sets it to null and raises AyAnimationComplete, so an instance plays once and a new
 * player is needed for the next transition.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.IO.IsolatedStorage;
using System;
using Com.IXRONOR.Ads.WindowsPhone7.SDK.Util;

namespace Com.IXRONOR.Ads.WindowsPhone7.SDK.Util
{
	internal class AdAnimationPlayer
	{
		/// <summary>
		/// Raised with no arguments by either completion handler after the grids' opacity has been
		/// restored; it may be left without subscribers.
		/// </summary>
		public event AdAnimationCompleteDelegate AyAnimationComplete;
		/// <summary>
		/// Created in the constructor and filled by exactly one effect builder; set to null when
		/// the run completes.
		/// </summary>
		Storyboard story = null;
		/// <summary>
		/// Holds the storyboard in its Resources while it plays; it is never animated itself.
		/// </summary>
		Grid adAllYesModBannerGrid = null;
		/// <summary>
		/// The incoming grid. It stays null with the two-grid constructor, which works because the
		/// fade-out builder and sb_CompletedForOne never read it.
		/// </summary>
		Grid currentGrid = null;
		Grid oldGrid = null;

		//轮播对象：是由2个grid组成。
		public AdAnimationPlayer(Grid adAllYesModBannerGrid, Grid currentGrid, Grid oldGrid)
		{
			// The grids must be stored before SelectRandomAnimation runs, because every builder
			// sets projections or opacity on them right away.
			this.adAllYesModBannerGrid = adAllYesModBannerGrid;
			this.currentGrid = currentGrid;
			this.oldGrid = oldGrid;
			story = new Storyboard();
			SelectRandomAnimation();
		}

		//单一对象：全屏或者落地页
		public AdAnimationPlayer(Grid adAllYesModBannerGrid, Grid oldGrid)
		{
			this.adAllYesModBannerGrid = adAllYesModBannerGrid;
			this.oldGrid = oldGrid;
			story = new Storyboard();
			OpacityAnimation(0); //淡出
		}
		public void Play()
		{
			// The key is fixed, so a storyboard left under it by an earlier player on the same
			// banner grid is removed first, since ResourceDictionary.Add throws on a duplicate
			// key. Both branches then begin the same storyboard.
			if (adAllYesModBannerGrid.Resources.Contains("2345") == false)
			{
				adAllYesModBannerGrid.Resources.Add("2345", story);
				story.Begin();
			}
			else
			{
				adAllYesModBannerGrid.Resources.Remove("2345");
				adAllYesModBannerGrid.Resources.Add("2345", story);
				story.Begin();
			}
		}

		#region 特效处理
		/// <summary>随机产生特效</summary>
		private int RandomAnimation()
		{
			// A new clock-seeded Random is made on each call, and Next(4) yields 0 to 3, each
			// matching one case in SelectRandomAnimation.
			Random random;
			random = new Random();
			return random.Next(4);
		}

		//调用特效
		private void SelectRandomAnimation()
		{
			string selectAnimation = null;
			selectAnimation = RandomAnimation().ToString();
			switch (selectAnimation)
			{
				case "0":
					{
						LocalOffsetXLeftAnimation(); //左滑

						break;
					}
				case "1":
					{
						LocalOffsetXRightAnimation(); //右滑
						break;
					}
				case "2":
					{
						OpacityAnimation(); //淡入淡出
						break;
					}
				case "3":
					{
						RotationY(); //旋转
						break;
					}
				default:
					break;
			}
		}

		//左滑
		private void LocalOffsetXLeftAnimation()
		{
			// Both grids move at once over 0.9 s, linearly. oldGrid slides from 0 to -480 while
			// currentGrid comes in from 480 to 0, so halfway through they sit at -240 and 240.
			// Fresh PlaneProjections are assigned first, so both start at zero offset.
			DoubleAnimation oldDoubleAnimation = new DoubleAnimation();
			DoubleAnimation newDoubleAnimation = new DoubleAnimation();
			currentGrid.Projection = new PlaneProjection();
			oldGrid.Projection = new PlaneProjection();
			// The handler is attached here rather than in the constructor, so each builder chooses
			// which completion handler ends the run.
			story.Completed += new EventHandler(sb_Completed);
			newDoubleAnimation.Duration = TimeSpan.FromSeconds(0.9); //动画执行时间
			oldDoubleAnimation.Duration = TimeSpan.FromSeconds(0.9);
			oldDoubleAnimation.To = -480; //注：之所以是480，是因为PhoneApplicationPage向左滑动以后PhoneApplicationFrame恰好消失不见所致
			oldDoubleAnimation.From = 0;
			newDoubleAnimation.From = 480;
			newDoubleAnimation.To = 0;
			Storyboard.SetTarget(oldDoubleAnimation, oldGrid.Projection);
			Storyboard.SetTargetProperty(oldDoubleAnimation, new PropertyPath("(PlaneProjection.LocalOffsetX)"));
			Storyboard.SetTarget(newDoubleAnimation, currentGrid.Projection);
			Storyboard.SetTargetProperty(newDoubleAnimation, new PropertyPath("(PlaneProjection.LocalOffsetX)"));
			story.Children.Add(oldDoubleAnimation);
			story.Children.Add(newDoubleAnimation);
		}

		//右滑
		private void LocalOffsetXRightAnimation()
		{
			// Mirror of the left slide: oldGrid leaves toward +480 and currentGrid enters from
			// -480, again over 0.9 s.
			DoubleAnimation oldDoubleAnimation = new DoubleAnimation();
			DoubleAnimation newDoubleAnimation = new DoubleAnimation();
			currentGrid.Projection = new PlaneProjection();
			oldGrid.Projection = new PlaneProjection();
			story.Completed += new EventHandler(sb_Completed);
			newDoubleAnimation.Duration = TimeSpan.FromSeconds(0.9); //动画执行时间
			oldDoubleAnimation.Duration = TimeSpan.FromSeconds(0.9);
			oldDoubleAnimation.To = 480; //注：之所以是480，是因为PhoneApplicationPage向右滑动以后PhoneApplicationFrame恰好消失不见所致
			oldDoubleAnimation.From = 0;
			newDoubleAnimation.From = -480;
			newDoubleAnimation.To = 0;
			Storyboard.SetTarget(oldDoubleAnimation, oldGrid.Projection);
			Storyboard.SetTargetProperty(oldDoubleAnimation, new PropertyPath("(PlaneProjection.LocalOffsetX)"));
			Storyboard.SetTarget(newDoubleAnimation, currentGrid.Projection);
			Storyboard.SetTargetProperty(newDoubleAnimation, new PropertyPath("(PlaneProjection.LocalOffsetX)"));
			story.Children.Add(oldDoubleAnimation);
			story.Children.Add(newDoubleAnimation);
		}

		//上移
		private void LocalOffsetYUpAnimation()
		{
			// Same pattern on LocalOffsetY with an 80-unit travel: oldGrid moves from 0 to 80
			// while currentGrid comes from -80 to 0.
			DoubleAnimation oldDoubleAnimation = new DoubleAnimation();
			DoubleAnimation newDoubleAnimation = new DoubleAnimation();
			currentGrid.Projection = new PlaneProjection();
			oldGrid.Projection = new PlaneProjection();
			story.Completed += new EventHandler(sb_Completed);
			newDoubleAnimation.Duration = TimeSpan.FromSeconds(0.9); //动画执行时间
			oldDoubleAnimation.Duration = TimeSpan.FromSeconds(0.9);
			oldDoubleAnimation.To = 80;
			oldDoubleAnimation.From = 0;
			newDoubleAnimation.From = -80;
			newDoubleAnimation.To = 0;
			Storyboard.SetTarget(oldDoubleAnimation, oldGrid.Projection);
			Storyboard.SetTargetProperty(oldDoubleAnimation, new PropertyPath("(PlaneProjection.LocalOffsetY)"));
			Storyboard.SetTarget(newDoubleAnimation, currentGrid.Projection);
			Storyboard.SetTargetProperty(newDoubleAnimation, new PropertyPath("(PlaneProjection.LocalOffsetY)"));
			story.Children.Add(oldDoubleAnimation);
			story.Children.Add(newDoubleAnimation);
		}

		//下移
		private void LocalOffsetYDownAnimation()
		{
			// Opposite direction to the up move: oldGrid goes to -80 and currentGrid comes in from
			// 80.
			DoubleAnimation oldDoubleAnimation = new DoubleAnimation();
			DoubleAnimation newDoubleAnimation = new DoubleAnimation();
			currentGrid.Projection = new PlaneProjection();
			oldGrid.Projection = new PlaneProjection();
			story.Completed += new EventHandler(sb_Completed);
			newDoubleAnimation.Duration = TimeSpan.FromSeconds(0.9); //动画执行时间
			oldDoubleAnimation.Duration = TimeSpan.FromSeconds(0.9);
			oldDoubleAnimation.To = -80;
			oldDoubleAnimation.From = 0;
			newDoubleAnimation.From = 80;
			newDoubleAnimation.To = 0;
			Storyboard.SetTarget(oldDoubleAnimation, oldGrid.Projection);
			Storyboard.SetTargetProperty(oldDoubleAnimation, new PropertyPath("(PlaneProjection.LocalOffsetY)"));
			Storyboard.SetTarget(newDoubleAnimation, currentGrid.Projection);
			Storyboard.SetTargetProperty(newDoubleAnimation, new PropertyPath("(PlaneProjection.LocalOffsetY)"));
			story.Children.Add(oldDoubleAnimation);
			story.Children.Add(newDoubleAnimation);
		}

		//本体广告淡出
		private void OpacityAnimation(int flag)
		{
			// Opacity is forced to 1 so the 0.6 s fade always starts fully visible. Completion
			// goes to sb_CompletedForOne, which touches only oldGrid.
			oldGrid.Opacity = 1;
			story.Completed += new EventHandler(sb_CompletedForOne);
			DoubleAnimation oldDoubleAnimation = new DoubleAnimation();
			oldDoubleAnimation.Duration = TimeSpan.FromSeconds(0.6);
			oldDoubleAnimation.To = 0;
			oldDoubleAnimation.From = 1;
			Storyboard.SetTarget(oldDoubleAnimation, oldGrid);
			Storyboard.SetTargetProperty(oldDoubleAnimation, new PropertyPath("(Grid.Opacity)"));
			story.Children.Add(oldDoubleAnimation);
		}
		//广告淡入淡出
		private void OpacityAnimation()
		{
			// currentGrid is made transparent before the storyboard starts because its fade-in
			// waits 0.7 s. Without this step it would show at full opacity while the old grid
			// fades out.
			oldGrid.Opacity = 1;
			currentGrid.Opacity = 0;
			story.Completed += new EventHandler(sb_Completed);
			DoubleAnimation oldDoubleAnimation = new DoubleAnimation();
			DoubleAnimation newDoubleAnimation = new DoubleAnimation();
			newDoubleAnimation.Duration = TimeSpan.FromSeconds(0.6);
			oldDoubleAnimation.Duration = TimeSpan.FromSeconds(0.6);
			// Timeline: oldGrid fades 1→0 from 0 to 0.6 s, nothing changes from 0.6 to 0.7 s, then
			// currentGrid fades 0→1 until 1.3 s, when the storyboard completes.
			newDoubleAnimation.BeginTime = TimeSpan.FromSeconds(0.7);
			oldDoubleAnimation.To = 0;
			oldDoubleAnimation.From = 1;
			newDoubleAnimation.From = 0;
			newDoubleAnimation.To = 1;
			Storyboard.SetTarget(oldDoubleAnimation, oldGrid);
			Storyboard.SetTargetProperty(oldDoubleAnimation, new PropertyPath("(Grid.Opacity)"));
			Storyboard.SetTarget(newDoubleAnimation, currentGrid);
			Storyboard.SetTargetProperty(newDoubleAnimation, new PropertyPath("(Grid.Opacity)"));
			story.Children.Add(oldDoubleAnimation);
			story.Children.Add(newDoubleAnimation);
		}

		//左右翻转
		private void RotationY()
		{
			// The incoming grid stays collapsed until the outgoing one has turned edge-on, so the
			// two never show at the same time.
			currentGrid.Visibility = Visibility.Collapsed;
			currentGrid.Projection = new PlaneProjection();
			oldGrid.Projection = new PlaneProjection();
			DoubleAnimation oldDoubleAnimation = new DoubleAnimation();
			DoubleAnimation newDoubleAnimation = new DoubleAnimation();
			story.Completed += new EventHandler(sb_Completed);
			newDoubleAnimation.Duration = TimeSpan.FromSeconds(0.8); //动画执行时间
			oldDoubleAnimation.Duration = TimeSpan.FromSeconds(0.8);
			// sb1_Completed fires at 0.8 s, when oldGrid has reached 90 degrees and is edge-on,
			// and it swaps which grid is visible.
			oldDoubleAnimation.Completed += new EventHandler(sb1_Completed);
			// The incoming turn starts exactly when the outgoing one ends. It rotates currentGrid
			// from -90 to 0 between 0.8 and 1.6 s.
			newDoubleAnimation.BeginTime = TimeSpan.FromSeconds(0.8);
			oldDoubleAnimation.To = 90;
			oldDoubleAnimation.From = 0;
			newDoubleAnimation.From = -90;
			newDoubleAnimation.To = 0;
			Storyboard.SetTarget(oldDoubleAnimation, oldGrid.Projection);
			Storyboard.SetTargetProperty(oldDoubleAnimation, new PropertyPath("(PlaneProjection.RotationY)"));
			Storyboard.SetTarget(newDoubleAnimation, currentGrid.Projection);
			Storyboard.SetTargetProperty(newDoubleAnimation, new PropertyPath("(PlaneProjection.RotationY)"));
			story.Children.Add(oldDoubleAnimation);
			story.Children.Add(newDoubleAnimation);
		}

		void sb1_Completed(object sender, EventArgs e)
		{
			// Hides the grid that has just turned away and shows the incoming one, which is still
			// at -90 degrees and so starts edge-on.
			oldGrid.Visibility = Visibility.Collapsed;
			currentGrid.Visibility = Visibility.Visible;
		}

		//本体广告轮播转换结束时调用
		void sb_CompletedForOne(object sender, EventArgs e)
		{
			// Stop releases the animated values, and then the storyboard is emptied and dropped,
			// which ends this player's use. Opacity is set to 1 explicitly before listeners are
			// told.
			story.Stop();
			story.Children.Clear();
			story = null;
			oldGrid.Opacity = 1;
			if (null != AyAnimationComplete)
			{
				AyAnimationComplete();
			}
		}

		//轮播转换结束时调用
		void sb_Completed(object sender, EventArgs e)
		{
			// Same teardown for two-grid transitions. After Stop, currentGrid would fall back to
			// the 0 that the crossfade set before starting, so both grids are put back to full
			// opacity here.
			story.Stop();
			story.Children.Clear();
			story = null;
			oldGrid.Opacity = 1;
			currentGrid.Opacity = 1;
			if (null != AyAnimationComplete)
			{
				AyAnimationComplete();
			}
		}
		#endregion
	}
}
