/*
 * Keeps a ship's cargo as two parallel arrays: the item id in each slot and the quantity in that
 * slot. Id 0 marks an empty slot, and slot 0 is never filled. Awake sets the per-item drop weights
 * and stack caps, then fills random cargo. The sort step merges duplicate stacks up to their cap
 * and orders the slots.
 */
using UnityEngine;
using UnityEngine.UI;

public class CARGO_Control : MonoBehaviour {
    public int[] cargoinventory;
    public int[] cargoinvsize;
    public int[] cargomaxsize;
    public int[] itemdropprob;

    void Awake(){
        // The weights at indices 1 to 16 add up to 350, which is the range getitem draws from.
        itemdropprob    = new int[]{0,10,30,50,20,30,20,10,0,30,30,50,0,0,20,50,0,0}; //PROBALILITY = X/350
        cargomaxsize    = new int[]{0,1,20,5,10,20,2,1,1,3,1,100,1,1,3,2,1,0}; //MAXIMUM STOCK PER ITEM
        cargoinventory  = new int[45]; //ACTUAL CARGO INVENTORY
        cargoinvsize    = new int[45]; //CURRENT INVENTORY PER ITEM SIZE
        createcargo("playership");
    }

    public void createcargo(string type){ // creates a random cargo based on it's type
        // The integer Random.Range excludes its upper bound, so 4 to 14 slots are filled, starting
        // at slot 1.
        int numbermax=Random.Range(4,15);
        for (int i=1;i<=numbermax;i++){
            cargoinventory[i]=getitem();
            if (cargomaxsize[cargoinventory[i]]!=1){
                // For a cap of 20 this gives 1 to 9. For a cap of 2 it is Random.Range(1,1), which
                // returns 1.
                cargoinvsize[i]=Random.Range(1,cargomaxsize[cargoinventory[i]]/2);
            }else{
                cargoinvsize[i]=1;
            }
        }
        sort();
    }

    public int getitem(){
        int range=0;
        // The draw is 1 to 349, and the loop walks the cumulative weights. For example, a draw of
        // 25 passes 10 after item 1 and reaches 40 at item 2, so 2 is returned.
        int drop=Random.Range(1,350);
        for (int i=1;i<=16;i++){
            range+=itemdropprob[i];
            if (range>=drop){
                    return i;
            }
        }
        return 0;
    }

    public void sort(){
        // Each later slot pours into an earlier slot with the same id that still has room.
        // Overflow stays behind: with a cap of 5, holding 3 and adding 4 gives 5 and leaves 2.
        for (int i=36;i>0;i--){
            for (int k=1;k<i;k++){
                if (cargoinventory[i]==cargoinventory[k] && cargoinvsize[k]<cargomaxsize[cargoinventory[k]] && cargoinventory[i]>0){
                    cargoinvsize[k]=cargoinvsize[k]+cargoinvsize[i];
                    cargoinvsize[i]=0;
                    if (cargoinvsize[k]>cargomaxsize[cargoinventory[k]]){
                        cargoinvsize[i]=cargoinvsize[k]-cargomaxsize[cargoinventory[i]];
                        cargoinvsize[k]=cargomaxsize[cargoinventory[k]];
                    }

                    if (cargoinvsize[i]==0){
                        cargoinventory[i]=0;
                    }

                }

            }
        }
        // Selection sort by ascending id over slots 1 to 36. Starting j at 20 lets an empty slot
        // take any nonzero id, so empty slots end up last.
        for (int i=1;i<36;i++){
            int j=20; //MAXITEMS
            int pos=0; //POSITION ACTUAL ITEM IN INVENTORY
            if (cargoinventory[i]!=0){
                j=cargoinventory[i];
            }
            for (int h=i+1;h<=36;h++){
                if (cargoinventory[h]<j && cargoinventory[h]!=0){
                    j=cargoinventory[h];
                    pos=h;
                }
            }
            if (pos!=0){
                int j_aux=cargoinventory[i];
                cargoinventory[i]=cargoinventory[pos];
                cargoinventory[pos]=j_aux;

                j_aux=cargoinvsize[i];
                cargoinvsize[i]=cargoinvsize[pos];
                cargoinvsize[pos]=j_aux;
            }
        }
        //BUBBLESORT

        for (int i=1;i<36;i++){

            int j=cargoinvsize[i];
            int pos=0;
            int j_aux;
            for (int h=i+1;h<=36;h++){
                // Within each run of equal ids, the largest quantity moves first.
                if (cargoinventory[h]!=cargoinventory[i]){ // BREAK BUBBLESORT
                    break;
                }
                if (cargoinvsize[h]>j){
                    pos=h;
                    j=cargoinvsize[h];
                }
            }
            if (pos!=0){
                j_aux=cargoinventory[i];
                cargoinventory[i]=cargoinventory[pos];
                cargoinventory[pos]=j_aux;
                j_aux=cargoinvsize[i];
                cargoinvsize[i]=cargoinvsize[pos];
                cargoinvsize[pos]=j_aux;
            }
        }
    }


}
