-- a drug for the example to show
delete from INV_DRUG_DICT where PRC_CDE='EX001';
insert into INV_DRUG_DICT(PRC_CDE,PRC_NM,GEN_NM,SPEC,PROD_AREA,UNIT,PRICE,DC_FLG,COMPOSITION,"USAGE",TABOO,STOR_COND)
values('EX001','阿莫西林胶囊','阿莫西林','0.25g*24粒','示例药厂','盒',12.5,'N','阿莫西林','口服，一次2粒，一日3次','青霉素过敏者禁用','密封，阴凉处保存');
