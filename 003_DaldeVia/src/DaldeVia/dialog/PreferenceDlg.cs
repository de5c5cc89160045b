/*
 * A modal settings dialog: callers set its properties before showing it and read them back after
 * it closes with OK or Cancel. Each property reads or writes a control directly, so values exist
 * only while the form is alive. The three alarm boxes are filled from AlarmPeriod, and Alarms
 * converts between their selected indexes and period values. The alarm checkbox enables or
 * disables the alarm group's controls, and OnLoad runs that handler once to sync the initial
 * state.
 */
using System;
using System.Windows.Forms;
using DaldeVia.Properties;

namespace DaldeVia.dialog
{
	/// <summary>
	/// PreferenceDlg の概要の説明です。
	/// </summary>
	internal class PreferenceDlg:System.Windows.Forms.Form
	{
		private System.Windows.Forms.CheckBox showEconomicCalendarCheckBox;
		private System.Windows.Forms.CheckBox showFxNewsCheckBox;
		private System.Windows.Forms.ComboBox rateCountComboBox;
		private System.Windows.Forms.Label rateCountLabel;
		private System.Windows.Forms.Button okButton;
		private System.Windows.Forms.Button cancelButton;
		private System.Windows.Forms.CheckBox alarmEnabledCheckBox;
		private System.Windows.Forms.ComboBox alarmComboBox1;
		private System.Windows.Forms.ComboBox alarmComboBox2;
		private System.Windows.Forms.ComboBox alarmComboBox3;
		private System.Windows.Forms.GroupBox behaviorGroupBox;
		private System.Windows.Forms.GroupBox alarmGroupBox;

		/// <summary>
		/// The index of an item in each alarm box equals its index here, so this order must match
		/// the order items are added and read back.
		/// </summary>
		static int[] AlarmPeriod = { 30, 15, 10, 5, 1, 0 };
		ComboBox[] alarmComboBoxs = new ComboBox[] { };
		private CheckBox showRateIconCheckBox;

        /// <summary>
        /// 必要なデザイナ変数です。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

		public PreferenceDlg()
		{
			//
			// Windows フォーム デザイナ サポートに必要です。
			//
			InitializeComponent();
			// Must follow InitializeComponent, because the alarm combo boxes are created there.
			InitializeAlarmPeriod();
			Text = Properties.Resources.APP_NAME;
		}

		private void InitializeAlarmPeriod()
		{
			alarmComboBoxs = new ComboBox[]{ alarmComboBox1, alarmComboBox2, alarmComboBox3 };
			foreach( ComboBox comboBox in alarmComboBoxs ){
				for (int i = 0; i < AlarmPeriod.Length; i++)
				{
					// Each box gets six items in AlarmPeriod order, text built from the resource
					// format.
					string period = string.Format(Resources.CONFIG_ALARMITEM_FORMAT, AlarmPeriod[i]);
					comboBox.Items.Add(period);
				}				
			}
		}

		protected override void OnLoad(EventArgs e)
		{
			// The handler is run once after loading so the alarm boxes' enabled state matches the
			// checkbox even when AlarmEnabled was set without changing it.
			base.OnLoad(e);

			// コントロールの状態を初期化
			alarmEnabledCheckBox_CheckedChanged(null, EventArgs.Empty );
		}

        /// <summary>
        /// 使用されているリソースに後処理を実行します。
        /// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows フォーム デザイナで生成されたコード 
        /// <summary>
        /// デザイナ サポートに必要なメソッドです。コード エディタで内容を
        /// 変更しないでください。
        /// </summary>
		private void InitializeComponent()
		{
			this.showEconomicCalendarCheckBox = new System.Windows.Forms.CheckBox();
			this.showFxNewsCheckBox = new System.Windows.Forms.CheckBox();
			this.rateCountComboBox = new System.Windows.Forms.ComboBox();
			this.rateCountLabel = new System.Windows.Forms.Label();
			this.okButton = new System.Windows.Forms.Button();
			this.cancelButton = new System.Windows.Forms.Button();
			this.alarmEnabledCheckBox = new System.Windows.Forms.CheckBox();
			this.alarmComboBox1 = new System.Windows.Forms.ComboBox();
			this.alarmComboBox2 = new System.Windows.Forms.ComboBox();
			this.alarmComboBox3 = new System.Windows.Forms.ComboBox();
			this.behaviorGroupBox = new System.Windows.Forms.GroupBox();
			this.showRateIconCheckBox = new System.Windows.Forms.CheckBox();
			this.alarmGroupBox = new System.Windows.Forms.GroupBox();
			this.behaviorGroupBox.SuspendLayout();
			this.alarmGroupBox.SuspendLayout();
			this.SuspendLayout();
			// 
			// showEconomicCalendarCheckBox
			// 
			this.showEconomicCalendarCheckBox.AutoSize = true;
			this.showEconomicCalendarCheckBox.Location = new System.Drawing.Point(13, 18);
			this.showEconomicCalendarCheckBox.Name = "showEconomicCalendarCheckBox";
			this.showEconomicCalendarCheckBox.Size = new System.Drawing.Size(146, 16);
			this.showEconomicCalendarCheckBox.TabIndex = 1;
			this.showEconomicCalendarCheckBox.Text = "経済カレンダーを表示する";
			// 
			// showFxNewsCheckBox
			// 
			this.showFxNewsCheckBox.AutoSize = true;
			this.showFxNewsCheckBox.Location = new System.Drawing.Point(13, 40);
			this.showFxNewsCheckBox.Name = "showFxNewsCheckBox";
			this.showFxNewsCheckBox.Size = new System.Drawing.Size(126, 16);
			this.showFxNewsCheckBox.TabIndex = 2;
			this.showFxNewsCheckBox.Text = "FXニュースを表示する";
			// 
			// rateCountComboBox
			// 
			this.rateCountComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.rateCountComboBox.FormattingEnabled = true;
			this.rateCountComboBox.Items.AddRange(new object[] {
            "なし",
            "1個",
            "2個",
            "3個",
            "4個",
            "5個",
            "6個"});
			this.rateCountComboBox.Location = new System.Drawing.Point(114, 89);
			this.rateCountComboBox.Name = "rateCountComboBox";
			this.rateCountComboBox.Size = new System.Drawing.Size(101, 20);
			this.rateCountComboBox.TabIndex = 5;
			// 
			// rateCountLabel
			// 
			this.rateCountLabel.AutoSize = true;
			this.rateCountLabel.Location = new System.Drawing.Point(11, 92);
			this.rateCountLabel.Name = "rateCountLabel";
			this.rateCountLabel.Size = new System.Drawing.Size(71, 12);
			this.rateCountLabel.TabIndex = 4;
			this.rateCountLabel.Text = "表示銘柄数：";
			// 
			// okButton
			// 
			this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.okButton.Location = new System.Drawing.Point(123, 201);
			this.okButton.Name = "okButton";
			this.okButton.Size = new System.Drawing.Size(75, 23);
			this.okButton.TabIndex = 9;
			this.okButton.Text = "OK";
			this.okButton.UseVisualStyleBackColor = true;
            // 
            // cancelButton
            // 
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Location = new System.Drawing.Point(216, 201);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.Size = new System.Drawing.Size(75, 23);
			this.cancelButton.TabIndex = 10;
			this.cancelButton.Text = "キャンセル";
			this.cancelButton.UseVisualStyleBackColor = true;
			// 
			// alarmEnabledCheckBox
			// 
			this.alarmEnabledCheckBox.AutoSize = true;
			this.alarmEnabledCheckBox.Location = new System.Drawing.Point(22, 138);
			this.alarmEnabledCheckBox.Name = "alarmEnabledCheckBox";
			this.alarmEnabledCheckBox.Size = new System.Drawing.Size(186, 16);
			this.alarmEnabledCheckBox.TabIndex = 1;
			this.alarmEnabledCheckBox.Text = "経済指標・イベント時に音を鳴らす";
			this.alarmEnabledCheckBox.CheckedChanged += new System.EventHandler(this.alarmEnabledCheckBox_CheckedChanged);
			// 
			// alarmComboBox1
			// 
			this.alarmComboBox1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.alarmComboBox1.FormattingEnabled = true;
			this.alarmComboBox1.Location = new System.Drawing.Point(13, 18);
			this.alarmComboBox1.Name = "alarmComboBox1";
			this.alarmComboBox1.Size = new System.Drawing.Size(101, 20);
			this.alarmComboBox1.TabIndex = 6;
			// 
			// alarmComboBox2
			// 
			this.alarmComboBox2.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.alarmComboBox2.FormattingEnabled = true;
			this.alarmComboBox2.Location = new System.Drawing.Point(120, 18);
			this.alarmComboBox2.Name = "alarmComboBox2";
			this.alarmComboBox2.Size = new System.Drawing.Size(101, 20);
			this.alarmComboBox2.TabIndex = 7;
			// 
			// alarmComboBox3
			// 
			this.alarmComboBox3.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.alarmComboBox3.FormattingEnabled = true;
			this.alarmComboBox3.Location = new System.Drawing.Point(227, 18);
			this.alarmComboBox3.Name = "alarmComboBox3";
			this.alarmComboBox3.Size = new System.Drawing.Size(101, 20);
			this.alarmComboBox3.TabIndex = 8;
			// 
			// behaviorGroupBox
			// 
			this.behaviorGroupBox.Controls.Add(this.showRateIconCheckBox);
			this.behaviorGroupBox.Controls.Add(this.showEconomicCalendarCheckBox);
			this.behaviorGroupBox.Controls.Add(this.showFxNewsCheckBox);
			this.behaviorGroupBox.Controls.Add(this.rateCountComboBox);
			this.behaviorGroupBox.Controls.Add(this.rateCountLabel);
			this.behaviorGroupBox.Location = new System.Drawing.Point(9, 12);
			this.behaviorGroupBox.Name = "behaviorGroupBox";
			this.behaviorGroupBox.Size = new System.Drawing.Size(402, 122);
			this.behaviorGroupBox.TabIndex = 0;
			this.behaviorGroupBox.TabStop = false;
			this.behaviorGroupBox.Text = "表示";
			// 
			// showRateIconCheckBox
			// 
			this.showRateIconCheckBox.AutoSize = true;
			this.showRateIconCheckBox.Location = new System.Drawing.Point(13, 62);
			this.showRateIconCheckBox.Name = "showRateIconCheckBox";
			this.showRateIconCheckBox.Size = new System.Drawing.Size(135, 16);
			this.showRateIconCheckBox.TabIndex = 3;
			this.showRateIconCheckBox.Text = "銘柄アイコンを使用する";
			// 
			// alarmGroupBox
			// 
			this.alarmGroupBox.Controls.Add(this.alarmComboBox1);
			this.alarmGroupBox.Controls.Add(this.alarmComboBox2);
			this.alarmGroupBox.Controls.Add(this.alarmComboBox3);
			this.alarmGroupBox.Location = new System.Drawing.Point(9, 140);
			this.alarmGroupBox.Name = "alarmGroupBox";
			this.alarmGroupBox.Size = new System.Drawing.Size(402, 55);
			this.alarmGroupBox.TabIndex = 5;
			this.alarmGroupBox.TabStop = false;
			this.alarmGroupBox.Text = "     ";
			// 
			// PreferenceDlg
			// 
			this.AcceptButton = this.okButton;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.cancelButton;
			this.ClientSize = new System.Drawing.Size(423, 236);
			this.Controls.Add(this.alarmEnabledCheckBox);
			this.Controls.Add(this.alarmGroupBox);
			this.Controls.Add(this.behaviorGroupBox);
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.okButton);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.Name = "PreferenceDlg";
			this.ShowIcon = false;
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "PreferenceDialog";
			this.behaviorGroupBox.ResumeLayout(false);
			this.behaviorGroupBox.PerformLayout();
			this.alarmGroupBox.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		#region プロパティ
		public bool ShowEconomicCalendar
		{
			set{ showEconomicCalendarCheckBox.Checked = value; }
			get{ return showEconomicCalendarCheckBox.Checked; }
		}

		public bool ShowFxNews
		{
			set{ showFxNewsCheckBox.Checked = value; }
			get{ return showFxNewsCheckBox.Checked; }
		}

		public bool ShowRateIcon
		{
			get { return showRateIconCheckBox.Checked; }
			set { showRateIconCheckBox.Checked = value; }
		}

		public bool AlarmEnabled
		{
			set{ alarmEnabledCheckBox.Checked = value; }
			get{ return alarmEnabledCheckBox.Checked; }
		}

		/// <summary>
		/// The selected index equals the count, since items run from none (0) to 6 in order.
		/// </summary>
		public int FxRateVisibleCount
		{
			get => rateCountComboBox.SelectedIndex;
			set => rateCountComboBox.SelectedIndex = value;
		}

		public int[] Alarms
		{
			get {
				int[] alarmPeriod = new int[alarmComboBoxs.Length];
				for (int i = 0; i < alarmComboBoxs.Length; i++)
				{
					// Each box needs a selection; an index of -1 makes this array access throw.
					alarmPeriod[i] = AlarmPeriod[alarmComboBoxs[i].SelectedIndex];
				}
				return alarmPeriod;
			}
			set {
				// Missing or unknown values select index 0. Example: {15, 7} selects 15, then 30
				// for 7 (not found), then 30 for the third box.
				if (value == null) { throw new ArgumentNullException(); }
				for (int i = 0; i < alarmComboBoxs.Length; i++)
				{
					int index = 0;
					if (i < value.Length)
					{
						index = Array.IndexOf( AlarmPeriod, value[i] );
					}
					alarmComboBoxs[i].SelectedIndex = ( 0 <= index ) ? index : 0;
				}
			}
		}
		#endregion

		/// <summary>
		/// Sender and e are unused, so OnLoad can call this directly.
		/// </summary>
		private void alarmEnabledCheckBox_CheckedChanged(object sender, System.EventArgs e)
		{
			bool enabledAlarm = alarmEnabledCheckBox.Checked;
			foreach( Control control in alarmGroupBox.Controls ){
				control.Enabled = enabledAlarm;
			}
		}

    }
}
