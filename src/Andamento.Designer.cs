namespace OBDAVIO.EllaLin.AssinadorDesktop
{
    partial class Andamento
    {
        #region Windows Form Designer generated code

        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Andamento));
            this.btnFechar = new System.Windows.Forms.Button();
            this.cbxListagemArquivos = new System.Windows.Forms.CheckBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.cbxCertificadoDigital = new System.Windows.Forms.CheckBox();
            this.txtQuantidadeArquivos = new System.Windows.Forms.TextBox();
            this.pbrProgresso = new System.Windows.Forms.ProgressBar();
            this.btnCancelar = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // btnFechar
            // 
            this.btnFechar.Location = new System.Drawing.Point(244, 242);
            this.btnFechar.Name = "btnFechar";
            this.btnFechar.Size = new System.Drawing.Size(75, 23);
            this.btnFechar.TabIndex = 0;
            this.btnFechar.Text = "Fechar";
            this.btnFechar.UseVisualStyleBackColor = true;
            this.btnFechar.Visible = false;
            this.btnFechar.Click += new System.EventHandler(this.btnFechar_Click);
            // 
            // cbxListagemArquivos
            // 
            this.cbxListagemArquivos.AutoSize = true;
            this.cbxListagemArquivos.Enabled = false;
            this.cbxListagemArquivos.Location = new System.Drawing.Point(12, 85);
            this.cbxListagemArquivos.Name = "cbxListagemArquivos";
            this.cbxListagemArquivos.Size = new System.Drawing.Size(242, 19);
            this.cbxListagemArquivos.TabIndex = 1;
            this.cbxListagemArquivos.Text = "Listagem dos arquivos a serem assinados";
            this.cbxListagemArquivos.UseVisualStyleBackColor = true;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point);
            this.label1.Location = new System.Drawing.Point(12, 9);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(190, 21);
            this.label1.TabIndex = 2;
            this.label1.Text = "Progresso da assinatura";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(34, 190);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(204, 15);
            this.label2.TabIndex = 3;
            this.label2.Text = "Quantidade de arquivos processados:";
            // 
            // cbxCertificadoDigital
            // 
            this.cbxCertificadoDigital.AutoSize = true;
            this.cbxCertificadoDigital.Enabled = false;
            this.cbxCertificadoDigital.Location = new System.Drawing.Point(12, 60);
            this.cbxCertificadoDigital.Name = "cbxCertificadoDigital";
            this.cbxCertificadoDigital.Size = new System.Drawing.Size(251, 19);
            this.cbxCertificadoDigital.TabIndex = 4;
            this.cbxCertificadoDigital.Text = "Chave de criptografia do certificado digital";
            this.cbxCertificadoDigital.UseVisualStyleBackColor = true;
            // 
            // txtQuantidadeArquivos
            // 
            this.txtQuantidadeArquivos.Location = new System.Drawing.Point(244, 187);
            this.txtQuantidadeArquivos.Name = "txtQuantidadeArquivos";
            this.txtQuantidadeArquivos.ReadOnly = true;
            this.txtQuantidadeArquivos.Size = new System.Drawing.Size(74, 23);
            this.txtQuantidadeArquivos.TabIndex = 5;
            this.txtQuantidadeArquivos.Enter += new System.EventHandler(this.txtQuantidadeArquivos_Enter);
            // 
            // pbrProgresso
            // 
            this.pbrProgresso.Location = new System.Drawing.Point(13, 147);
            this.pbrProgresso.Name = "pbrProgresso";
            this.pbrProgresso.Size = new System.Drawing.Size(306, 34);
            this.pbrProgresso.TabIndex = 6;
            // 
            // btnCancelar
            // 
            this.btnCancelar.Location = new System.Drawing.Point(13, 242);
            this.btnCancelar.Name = "btnCancelar";
            this.btnCancelar.Size = new System.Drawing.Size(75, 23);
            this.btnCancelar.TabIndex = 8;
            this.btnCancelar.Text = "Cancelar";
            this.btnCancelar.UseVisualStyleBackColor = true;
            this.btnCancelar.Click += new System.EventHandler(this.btnCancelar_Click);
            // 
            // Andamento
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(331, 278);
            this.Controls.Add(this.btnCancelar);
            this.Controls.Add(this.pbrProgresso);
            this.Controls.Add(this.txtQuantidadeArquivos);
            this.Controls.Add(this.cbxCertificadoDigital);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.cbxListagemArquivos);
            this.Controls.Add(this.btnFechar);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Andamento";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Andamento";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Button btnFechar;
        private System.Windows.Forms.CheckBox cbxListagemArquivos;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.CheckBox cbxCertificadoDigital;
        private System.Windows.Forms.TextBox txtQuantidadeArquivos;
        private System.Windows.Forms.ProgressBar pbrProgresso;
        private System.Windows.Forms.Button btnCancelar;
    }
}
