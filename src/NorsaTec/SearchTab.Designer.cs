namespace NorsaTec
{
    partial class SearchTab
    {
        /// <summary> 
        /// 必要なデザイナ変数です。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        /// <param name="disposing">マネージ リソースが破棄される場合 true、破棄されない場合は false です。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region コンポーネント デザイナ生成のコード

        /// <summary> 
        /// デザイナ サポートに必要なメソッドです。このメソッドの内容をコード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.dataGridView3 = new C1.Win.C1FlexGrid.C1FlexGrid();
            this.panel1 = new System.Windows.Forms.Panel();
            this.comboBox2 = new System.Windows.Forms.ComboBox();
            this.textBox3 = new System.Windows.Forms.TextBox();
            this.autoReload = new System.Windows.Forms.CheckBox();
            this.reloadTiming = new System.Windows.Forms.NumericUpDown();
            this.listDrop = new System.Windows.Forms.ComboBox();
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.button1 = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView3)).BeginInit();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.reloadTiming)).BeginInit();
            this.contextMenuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // dataGridView3
            // 
            this.dataGridView3.AllowDragging = C1.Win.C1FlexGrid.AllowDraggingEnum.None;
            this.dataGridView3.AllowEditing = false;
            this.dataGridView3.ColumnInfo = "10,1,0,0,0,80,Columns:";
            this.dataGridView3.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dataGridView3.FocusRect = C1.Win.C1FlexGrid.FocusRectEnum.None;
            this.dataGridView3.Location = new System.Drawing.Point(3, 25);
            this.dataGridView3.Name = "dataGridView3";
            this.dataGridView3.Rows.DefaultSize = 16;
            this.dataGridView3.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.dataGridView3.SelectionMode = C1.Win.C1FlexGrid.SelectionModeEnum.Row;
            this.dataGridView3.Size = new System.Drawing.Size(703, 273);
            this.dataGridView3.TabIndex = 5;
            this.dataGridView3.KeyDown += new System.Windows.Forms.KeyEventHandler(this.dataGridView3_KeyDown);
            this.dataGridView3.MouseUp += new System.Windows.Forms.MouseEventHandler(this.dataGridView3_MouseUp);
            this.dataGridView3.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.dataGridView3_MouseDoubleClick);
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.comboBox2);
            this.panel1.Controls.Add(this.textBox3);
            this.panel1.Controls.Add(this.autoReload);
            this.panel1.Controls.Add(this.reloadTiming);
            this.panel1.Controls.Add(this.listDrop);
            this.panel1.Controls.Add(this.button1);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel1.Location = new System.Drawing.Point(3, 3);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(703, 22);
            this.panel1.TabIndex = 0;
            // 
            // comboBox2
            // 
            this.comboBox2.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox2.FormattingEnabled = true;
            this.comboBox2.Items.AddRange(new object[] {
            "ユーザー",
            "つぶやき",
            "フォロワー",
            "フレンド",
            "お気に入り",
            "<廃止>",
            "<廃止>",
            "DM受信",
            "DM送信",
            "ブロック中",
            "ミュート中",
            "リスト"});
            this.comboBox2.Location = new System.Drawing.Point(5, 0);
            this.comboBox2.Name = "comboBox2";
            this.comboBox2.Size = new System.Drawing.Size(111, 20);
            this.comboBox2.TabIndex = 0;
            this.comboBox2.SelectedIndex = 1;
            this.comboBox2.SelectedIndexChanged += new System.EventHandler(this.comboBox2_SelectedIndexChanged);
            // 
            // textBox3
            // 
            this.textBox3.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.Suggest;
            this.textBox3.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.CustomSource;
            this.textBox3.Location = new System.Drawing.Point(122, 1);
            this.textBox3.Name = "textBox3";
            this.textBox3.Size = new System.Drawing.Size(140, 19);
            this.textBox3.TabIndex = 1;
            // 
            // autoReload
            // 
            this.autoReload.AutoSize = true;
            this.autoReload.Location = new System.Drawing.Point(430, 4);
            this.autoReload.Name = "autoReload";
            this.autoReload.Size = new System.Drawing.Size(83, 16);
            this.autoReload.TabIndex = 3;
            this.autoReload.Text = "自動リロード";
            this.autoReload.UseVisualStyleBackColor = true;
            this.autoReload.CheckedChanged += new System.EventHandler(this.autoReload_CheckedChanged);
            // 
            // reloadTiming
            // 
            this.reloadTiming.Enabled = false;
            this.reloadTiming.Location = new System.Drawing.Point(520, 1);
            this.reloadTiming.Maximum = new decimal(new int[] {
            500,
            0,
            0,
            0});
            this.reloadTiming.Minimum = new decimal(new int[] {
            20,
            0,
            0,
            0});
            this.reloadTiming.Name = "reloadTiming";
            this.reloadTiming.Size = new System.Drawing.Size(55, 19);
            this.reloadTiming.TabIndex = 4;
            this.reloadTiming.Value = new decimal(new int[] {
            60,
            0,
            0,
            0});
            this.reloadTiming.ValueChanged += new System.EventHandler(this.reloadTiming_ValueChanged);
            // 
            // listDrop
            // 
            this.listDrop.ContextMenuStrip = this.contextMenuStrip1;
            this.listDrop.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.listDrop.FormattingEnabled = true;
            this.listDrop.Location = new System.Drawing.Point(270, 1);
            this.listDrop.Name = "listDrop";
            this.listDrop.Size = new System.Drawing.Size(150, 20);
            this.listDrop.TabIndex = 2;
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItem1});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new System.Drawing.Size(141, 26);
            // 
            // toolStripMenuItem1
            // 
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            this.toolStripMenuItem1.Size = new System.Drawing.Size(140, 22);
            this.toolStripMenuItem1.Text = "リストの再読込";
            this.toolStripMenuItem1.Click += new System.EventHandler(this.toolStripMenuItem1_Click);
            // 
            // button1
            // 
            this.button1.BackColor = System.Drawing.SystemColors.ActiveCaptionText;
            this.button1.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.button1.Font = new System.Drawing.Font("MS UI Gothic", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.button1.Location = new System.Drawing.Point(74, 64);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(24, 17);
            this.button1.TabIndex = 0;
            this.button1.UseVisualStyleBackColor = false;
            // 
            // SearchTab
            // 
            this.Controls.Add(this.dataGridView3);
            this.Controls.Add(this.panel1);
            this.Padding = new System.Windows.Forms.Padding(3);
            this.Size = new System.Drawing.Size(709, 301);
            this.TabIndex = 2;
            this.Text = "Search";
            this.UseVisualStyleBackColor = true;
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView3)).EndInit();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.reloadTiming)).EndInit();
            this.contextMenuStrip1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion
        public C1.Win.C1FlexGrid.C1FlexGrid dataGridView3;
        private System.Windows.Forms.Panel panel1;
        public System.Windows.Forms.ComboBox comboBox2;
        public System.Windows.Forms.TextBox textBox3;
        public System.Windows.Forms.NumericUpDown reloadTiming;
        public System.Windows.Forms.CheckBox autoReload;
        public System.Windows.Forms.ComboBox listDrop;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem1;
        private System.Windows.Forms.Button button1;
    }
}
